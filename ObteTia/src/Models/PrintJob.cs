/*
 * Serializes a print job to a flat binary record and rebuilds it from one. GetBytes writes the
 * fields in a fixed order with BinaryWriter, and Parse reads them back with BinaryReader in that
 * same order. Any field that is added, removed or reordered must therefore change both methods
 * together. The record carries no version marker and no field names.
 */
using Newtonsoft.Json;
using ObteTia.Models.Enum;
using System;

namespace ObteTia.Models
{
    public class PrintJob
    {
        public Enum.PrintAction Type { get; set; }
        public Enum.PrintJobStatus Status { get; set; }
        public DateTime DateCreated { get; set; }
        public Guid EnvelopeId { get; set; }
        public int TemplateDocumentId { get; set; }
        public string Name { get; set; }
        public byte[] Content { get; set; }
        public string ErrorCode { get; set; }
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Defaults give a new job aimed at a new envelope, with empty strings and content so the
        /// writer never gets null.
        /// </summary>
        public PrintJob()
        {
            Type = Enum.PrintAction.SendToNewEnvelope;
            Status = Enum.PrintJobStatus.New;
            DateCreated = DateTime.Now;
            EnvelopeId = Guid.Empty;
            Name = string.Empty;
            Content = new byte[0];
            ErrorCode = string.Empty;
            ErrorMessage = string.Empty;
        }

        /// <summary>
        /// Strings are written with a length prefix. The Guid is written as its text form, and the
        /// date as ticks only, so its Kind is not kept.
        /// </summary>
        public byte[] GetBytes()
        {
            byte[] bytes;
            using (var ms = new System.IO.MemoryStream())
            {
                using (System.IO.BinaryWriter writer = new System.IO.BinaryWriter(ms))
                {
                    writer.Write((int)Type);
                    writer.Write((int)Status);
                    writer.Write(DateCreated.Ticks);
                    writer.Write(EnvelopeId.ToString());
                    writer.Write(TemplateDocumentId);
                    writer.Write(Name);
                    // Content carries an explicit length so Parse knows how many bytes to take: a
                    // three-byte array writes 3 followed by the bytes, and an empty array writes
                    // only 0.
                    writer.Write(Content.Length);
                    if (Content.Length > 0) writer.Write(Content);
                    writer.Write(ErrorCode);
                    writer.Write(ErrorMessage);

                    // ToArray copies only the bytes written, with no trailing zeros from the buffer.
                    bytes = ms.ToArray();
                }
            }
            return bytes;
        }

        /// <summary>
        /// Reading past the end of a truncated record makes the number or string reads throw
        /// EndOfStreamException, and Guid text that cannot be parsed throws FormatException.
        /// </summary>
        public static PrintJob Parse(byte[] bytes)
        {
            PrintJob job;
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream(bytes, false))
            {
                using (System.IO.BinaryReader reader = new System.IO.BinaryReader(ms))
                {
                    Enum.PrintAction type = (Enum.PrintAction)reader.ReadInt32();
                    Enum.PrintJobStatus status = (Enum.PrintJobStatus)reader.ReadInt32();
                    // The ticks come back with DateTimeKind.Unspecified, even though the
                    // constructor default uses local time.
                    DateTime dateCreated = new DateTime(reader.ReadInt64());
                    Guid envelopeId = Guid.Parse(reader.ReadString());
                    int templateDocumentId = reader.ReadInt32();
                    string name = reader.ReadString();
                    int len = reader.ReadInt32();
                    byte[] content = reader.ReadBytes(len);
                    string errorCode = reader.ReadString();
                    string errorMessage = reader.ReadString();
                    // The constructor's defaults run first, and the initializer then overwrites
                    // every one of them.
                    job = new PrintJob()
                    {
                        Type = type,
                        Status = status,
                        DateCreated = dateCreated,
                        EnvelopeId = envelopeId,
                        TemplateDocumentId = templateDocumentId,
                        Name = name,
                        Content = content,
                        ErrorCode = errorCode,
                        ErrorMessage = errorMessage
                    };
                }
            }

            return job;
        }
    }
}
