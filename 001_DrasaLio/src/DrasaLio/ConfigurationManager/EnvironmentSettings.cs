/*
 * Builds a process's environment settings from command-line arguments and, optionally, a hosting
 * environment. The constructor first parses the arguments into a read-only map with lowercased
 * keys. It then chooses the application root in this order: a root argument, the host's content
 * root, and finally the process base directory. The resources directory and machine name are
 * derived from that root and the process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Principal;
using Microsoft.Extensions.Hosting;
using DrasaLio.Collections;
using DrasaLio.Library;

namespace DrasaLio.ConfigurationManager
{
    public class EnvironmentSettings : IEnvironmentSettings
    {
        public string ApplicationDirectory => _applicationDirectory;

        public string ApplicationExecutableDirectory => _applicationExecutableDirectory;

        public string ResourcesDirectory => _resourcesDirectory;

        public string MachineID => _machineID;

        public bool UseWebReportStorage { get; set; }

        public ReadOnlyDictionary<string, string> Parameters => _parameters;

        private readonly string _applicationDirectory = string.Empty;

        private readonly string _applicationExecutableDirectory = string.Empty;

        private readonly string _resourcesDirectory = string.Empty;

        private readonly string _machineID = string.Empty;

        private readonly IHostEnvironment _hostEnvironment;
        private ReadOnlyDictionary<string, string> _parameters;

        public EnvironmentSettings(string[] args, IHostEnvironment hostingEnvironment = null)
        {
            // Must run before GetApplicationRootPath, which reads Parameters to find an explicit
            // root argument.
            InitializeParameters(args);
            _hostEnvironment = hostingEnvironment;

            var appRoot = GetApplicationRootPath();
            // GetDirectoryName on a path ending in a separator drops only that separator, so a
            // base directory of C:\app\ gives C:\app.
            _applicationDirectory = Path.GetDirectoryName(appRoot);
            _applicationExecutableDirectory = Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory);

            _resourcesDirectory = Path.Combine(_applicationDirectory, Defaults.ResourcesFolder);
            _machineID = Environment.MachineName;
        }

        private void InitializeParameters(string[] args)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            if (args != null)
            {
                foreach (string arg in args)
                {
                    // Empty arguments are skipped; Add throws on a repeated key.
                    if (arg.Length > 0)
                    {
                        // Strips one trailing double quote, so Root=C:\x\" becomes Root=C:\x\.
                        var rawArg = (arg.Substring(arg.Length-1, 1) == "\"") ? arg.Substring(0, arg.Length - 1) : arg;
                        int ix = rawArg.IndexOf('=');
                        // An argument starting with = has no key and is ignored.
                        if (ix != 0)
                        {
                            if (ix == -1)
                            {
                                parameters.Add(rawArg.ToLower(), string.Empty);
                            }
                            else
                                if (ix == rawArg.Length - 1)
                                {
                                    // Both a bare name and name= store an empty value under the
                                    // lowercased name.
                                    parameters.Add(rawArg.Substring(0, rawArg.Length-1).ToLower(), "");
                                }
                                else
                                {
                                    // Only the key is lowercased, so Mode=Fast stores key mode
                                    // with value Fast.
                                    parameters.Add(rawArg.Substring(0, ix).ToLower(), rawArg.Substring(ix + 1));
                                }
                        }
                    }
                }
            }
            _parameters = new ReadOnlyDictionary<string, string>(parameters, false);
        }

        /// <summary>
        /// An explicit root argument wins over the host content root, which wins over the base
        /// directory.
        /// </summary>
        private string GetApplicationRootPath()
        {
            var appRoot = string.Empty;
            if ((this.Parameters != null) && (this.Parameters.TryGetValue(Defaults.ApplicationRootParameter, out appRoot)))
                return appRoot.AddBS();

            if (_hostEnvironment != null)
            {
                return _hostEnvironment.ContentRootPath.AddBS();
            }

            return AppDomain.CurrentDomain.BaseDirectory;
        }

    }
}
