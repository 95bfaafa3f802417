using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace ProjectHermes.Tests.Server
{
    /// <summary>
    /// The Hermes server stand-in and Azurite, started by stubs/HermesApi/start.sh on free ports of
    /// 127.0.0.1 (once for each Premium user and set of server options asked for) and stopped by
    /// stop.sh when the tests that use them end.
    /// </summary>
    public sealed class HermesServers : IDisposable
    {
        private static readonly string ServerFolder = FindServerFolder();

        private readonly Dictionary<string, string> _apiUrls = new Dictionary<string, string>();
        private readonly Dictionary<string, string> _storeFiles = new Dictionary<string, string>();
        private readonly List<string> _runFolders = new List<string>();

        /// <summary>
        /// The server's address. A premiumUserId is kept in the server's store as a Paid profile
        /// before it starts, since the store stand-in takes no payment.
        /// </summary>
        public string Start(string premiumUserId, params string[] options)
        {
            var key = premiumUserId + " " + string.Join(" ", options);
            lock (_apiUrls)
            {
                if (_apiUrls.TryGetValue(key, out var started))
                {
                    return started;
                }

                var runFolder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "hermes-servers-" + Guid.NewGuid().ToString("N"))).FullName;
                _runFolders.Add(runFolder);
                if (premiumUserId != null)
                {
                    var store = Path.Combine(runFolder, "premium.json");
                    File.WriteAllText(store, JsonSerializer.Serialize(new { profiles = new[] { new { id = premiumUserId, identityProvider = "google", accountType = 1 } } }));
                    options = options.Concat(new[] { "--store", store }).ToArray();
                }

                var output = Script("start.sh", runFolder, options);
                var apiUrl = File.ReadAllLines(Path.Combine(runFolder, "env")).Select(x => x.Split('=', 2)).FirstOrDefault(x => x[0] == "HERMES_API_URL")?[1]
                             ?? throw new InvalidOperationException("start.sh gave no HERMES_API_URL: " + output);
                _apiUrls[key] = apiUrl;
                if (premiumUserId != null)
                {
                    _storeFiles[apiUrl] = Path.Combine(runFolder, "premium.json");
                }

                return apiUrl;
            }
        }

        /// <summary>
        /// What the server at apiUrl keeps (started for a Premium user), as it saved it last.
        /// </summary>
        public JsonElement Store(string apiUrl)
        {
            lock (_apiUrls)
            {
                return JsonDocument.Parse(File.ReadAllText(_storeFiles[apiUrl])).RootElement;
            }
        }

        public void Dispose()
        {
            foreach (var runFolder in _runFolders)
            {
                Script("stop.sh", runFolder);
                Directory.Delete(runFolder, true);
            }
        }

        private static string Script(string name, string runFolder, params string[] arguments)
        {
            var startInfo = new ProcessStartInfo("bash") { RedirectStandardOutput = true, RedirectStandardError = true };
            startInfo.ArgumentList.Add(Path.Combine(ServerFolder, name));
            arguments.ToList().ForEach(startInfo.ArgumentList.Add);
            startInfo.Environment["HERMES_RUN_DIR"] = runFolder;
            startInfo.Environment["MSBUILDDISABLENODEREUSE"] = "1";
            using var process = Process.Start(startInfo);
            var output = process.StandardOutput.ReadToEndAsync();
            var error = process.StandardError.ReadToEndAsync();
            if (!process.WaitForExit(TimeSpan.FromMinutes(5)))
            {
                process.Kill(true);
                throw new TimeoutException(name + " did not end");
            }

            if (process.ExitCode != 0)
            {
                throw new InvalidOperationException($"{name} failed ({process.ExitCode}): {output.Result} {error.Result}");
            }

            return output.Result;
        }

        /// <summary>
        /// This file lies in tests/ProjectHermes.Tests/Server of the repository.
        /// </summary>
        private static string FindServerFolder([CallerFilePath] string sourceFile = "") =>
            Path.GetFullPath(Path.Combine(Path.GetDirectoryName(sourceFile), "..", "..", "..", "stubs", "HermesApi"));
    }
}
