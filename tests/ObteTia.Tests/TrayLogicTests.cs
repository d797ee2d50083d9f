/*
 * Checks tray program helpers that need no service and no window: address validation, the PrintJob
 * byte round trip, and where the Logger places its file. No test here joins the SignServiceStub
 * collection, so these may run alongside the others.
 */
using System;
using System.IO;
using ObteTia.Helpers;
using ObteTia.Models;
using Xunit;

namespace ObteTia.Tests
{
    /// <summary>
    /// The tray program's logic that touches no WPF type, run under Mono.
    /// </summary>
    public class TrayLogicTests
    {
        /// <summary>
        /// Addresses may be split by semicolons or commas, and one bad address makes the whole
        /// string invalid.
        /// </summary>
        [Theory]
        [InlineData("a@b.example; c@d.example", true)]
        [InlineData("a@b.example", true)]
        [InlineData("a@b.example, nope", false)]
        [InlineData("nope", false)]
        public void HandleValidations_is_valid_only_when_every_address_is(string addresses, bool valid)
        {
            Assert.Equal(valid, CommonHelper.HandleValidations(addresses).IsValid);
        }

        [Fact]
        public void PrintJob_GetBytes_then_Parse_gives_the_job_back()
        {
            // A default job with no content must also survive the round trip and give back empty
            // content, since Assert.Empty fails on null.
            Assert.Empty(PrintJob.Parse(new PrintJob().GetBytes()).Content);
            var job = new PrintJob { EnvelopeId = Guid.NewGuid(), TemplateDocumentId = 42, Name = "Contract.pdf", Content = new byte[] { 37, 80, 68, 70 } };
            var parsed = PrintJob.Parse(job.GetBytes());
            Assert.Equal(job.EnvelopeId, parsed.EnvelopeId);
            Assert.Equal(42, parsed.TemplateDocumentId);
            Assert.Equal("Contract.pdf", parsed.Name);
            Assert.Equal(job.Content, parsed.Content);
        }

        [Fact]
        public void Logger_takes_a_plain_file_name_as_a_file_in_the_working_folder()
        {
            // A bare file name with no folder part; FileName then names a file in the current
            // working folder, which the finally block deletes so reruns start clean.
            var logger = new Logger("TrayLogicTests.txt");
            try
            {
                logger.Log(Models.Enum.LogLevels.ERROR, "written");
                Assert.Contains("written", File.ReadAllText(logger.FileName));
            }
            finally
            {
                File.Delete(logger.FileName);
            }
        }
    }
}
