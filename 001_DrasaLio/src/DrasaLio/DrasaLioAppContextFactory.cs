/*
 * Creates a new DrasaLioAppContext on each call, using the DbContextOptions registered in the
 * service provider, so every caller gets its own context to use and dispose.
 */
#nullable disable
using Microsoft.EntityFrameworkCore;
using System;

namespace DrasaLio
{
    public class DrasaLioAppContextFactory : IDbContextFactory<DrasaLioAppContext>
    {
        private readonly IServiceProvider _serviceProvider;
        public DrasaLioAppContextFactory(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }
        public virtual DrasaLioAppContext CreateDbContext()
        {
            return new DrasaLioAppContext((DbContextOptions<DrasaLioAppContext>)_serviceProvider.GetService(typeof(DbContextOptions<DrasaLioAppContext>)));
        }
    }
}
