using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.Linq;
using System;
using Microsoft.Extensions.Configuration.Memory;

namespace DrasaLio.Web
{
    public class DbConfigurationSource : IConfigurationSource
    {
        public IConfiguration Configuration { get; }

        public DbConfigurationSource(IConfiguration configuration)
        {
            this.Configuration = configuration;
        }

        public IConfigurationProvider Build(IConfigurationBuilder builder)
        {
            return new DbConfigurationProvider(this.Configuration);
        }
    }

    public class DbConfigurationProvider : ConfigurationProvider
    {
        public IConfiguration Configuration { get; }

        public DbConfigurationProvider(IConfiguration configuration)
        {
            this.Configuration = configuration;
        }

        public override void Load()
        {
            try
            {
                using (var context = new DrasaLioContext(CreateContextOptions()))
                {
                    var project = context.Projects.FirstOrDefault();
                    Dictionary<string, string> settings = new Dictionary<string, string>();
                    if (project != null)
                    {
                        settings.Add("ADFSMetadataAddress", project.ADFSMetadataAddress);
                        settings.Add("ADFSRealm", project.ADFSRealm);
                        settings.Add("FacebookAppID", project.FacebookAppID);
                        settings.Add("FacebookAppSecret", project.FacebookAppSecret);
                        settings.Add("GoogleClientID", project.GoogleClientID);
                        settings.Add("GoogleClientSecret", project.GoogleClientSecret);
                        settings.Add("LogOffRedirect", project.LogOffRedirect);
                        settings.Add("OpenIdAuthority", project.OpenIdAuthority);
                        settings.Add("OpenIdClientId", project.OpenIdClientId);
                        settings.Add("OpenIdClientSecret", project.OpenIdClientSecret);
                        settings.Add("Timeout", project.Timeout.ToString());
                        settings.Add("TwitterConsumerKey", project.TwitterConsumerKey);
                        settings.Add("TwitterConsumerSecret", project.TwitterConsumerSecret);
                    }
                    this.Data = settings;
                }
            }
            catch (Exception)
            {
                this.Data = new Dictionary<string, string>();
            }
        }

        private DbContextOptions<DrasaLioContext> CreateContextOptions()
        {
            var settings = Configuration.Get<DefaultConnectionSettings>();
            if (settings.ConnectionType == "SqlServer")
            {
                return new DbContextOptionsBuilder<DrasaLioContext>().UseSqlServer(settings.DefaultConnectionString).Options;
            }
            else if (settings.ConnectionType == "SQLite")
            {
                return new DbContextOptionsBuilder<DrasaLioContext>().UseSqlite(settings.DefaultConnectionString).Options;
            }
            else if (settings.ConnectionType == "MySql")
            {
                var serverVersion = ServerVersion.AutoDetect(settings.DefaultConnectionString);
                return new DbContextOptionsBuilder<DrasaLioContext>().UseMySql(settings.DefaultConnectionString, serverVersion).Options;
            }
            return null;
        }
    }

    public static class DbConfigurationBuilderExtensions
    {
        public static IConfigurationBuilder AddDbConfiguration(this IConfigurationBuilder builder)
        {
            var settings = builder.Build();
            return builder.Add(new DbConfigurationSource(settings));
        }
    }
}
