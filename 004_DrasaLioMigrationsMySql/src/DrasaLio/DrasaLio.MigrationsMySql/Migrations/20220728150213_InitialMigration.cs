using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
#nullable disable

namespace DrasaLio.MigrationsMySql.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(DrasaLioContext))]
    [Migration("20220728150213_InitialMigration")]
    public partial class InitialMigration : Migration
    {
    }
}
