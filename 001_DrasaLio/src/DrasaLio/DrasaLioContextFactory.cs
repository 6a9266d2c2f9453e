/*
 * Builds DrasaLioContext instances from the DbContextOptions registered in the service provider.
 * Each new context is then given the current project number read from configuration before it is
 * handed to the caller.
 */
#nullable disable
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using System;

namespace DrasaLio
{
    public class DrasaLioContextFactory : IDbContextFactory<DrasaLioContext>
    {
        private readonly IServiceProvider _serviceProvider;
        public DrasaLioContextFactory(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }
        public virtual DrasaLioContext CreateDbContext()
        {
            DrasaLioContext ret = new DrasaLioContext((DbContextOptions<DrasaLioContext>)_serviceProvider.GetService(typeof(DbContextOptions<DrasaLioContext>)));
            var config = _serviceProvider.GetService<IConfiguration>();
            // GetValue<int> returns 0 when the "CurrentProject" key is absent, so the context then
            // runs with project 0.
            ret.CurrentProj = config.GetValue<int>("CurrentProject");



            return ret;
        }
    }
}
