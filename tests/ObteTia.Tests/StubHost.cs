using System;
using System.Collections.Generic;
using System.IO;
using ObteTia.Models.Enum;
using ObteTia.PInvokeRestAPI;
using Stubs.SignService;
using Xunit;

namespace ObteTia.Tests
{
    /// <summary>
    /// Runs the sign service stand-in on the port the tests' App.config points every URL at, with
    /// a data folder written for one test. Tests that use it share one collection, so they take
    /// the port in turn.
    /// </summary>
    public sealed class StubHost : IDisposable
    {
        public const string Email = "jane.doe@example.com";
        public const string Password = "Secret#123";

        public SignServiceStub Stub { get; }
        public string Folder { get; }
        public string LogPath => Path.Combine(Folder, "logs", "api.txt");

        public StubHost(string storageJson = "{}", string documentsJson = "[]", Dictionary<string, byte[]> files = null)
        {
            Folder = Path.Combine(Path.GetTempPath(), "ObteTiaTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            File.WriteAllText(Path.Combine(Folder, "users.json"), "[{\"Email\":\"" + Email + "\",\"Password\":\"" + Password + "\",\"FirstName\":\"Jane\",\"LastName\":\"Doe\",\"PlanCode\":\"PRO\",\"PlanName\":\"Professional\"}]");
            File.WriteAllText(Path.Combine(Folder, "storage.json"), storageJson);
            File.WriteAllText(Path.Combine(Folder, "documents.json"), documentsJson);
            foreach (var file in files ?? new Dictionary<string, byte[]>())
            {
                File.WriteAllBytes(Path.Combine(Folder, file.Key), file.Value);
            }
            Stub = new SignServiceStub(5091, Folder);
            Stub.Start();
        }

        public RCSAPIHelper Helper() => new RCSAPIHelper(LogPath, APILogLevels.DEBUG);

        /// <summary>
        /// Signs the user in through the library, as the tray program does, and gives the token.
        /// </summary>
        public string SignIn() => Helper().AuthenticateUser(Email, Password).access_token;

        public void Dispose()
        {
            Stub.Stop();
        }
    }

    [CollectionDefinition("SignServiceStub", DisableParallelization = true)]
    public class StubCollection
    {
    }
}
