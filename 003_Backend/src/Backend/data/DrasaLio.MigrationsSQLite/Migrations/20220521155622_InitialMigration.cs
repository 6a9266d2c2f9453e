using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;

#nullable disable

namespace DrasaLio.MigrationsSQLite.Migrations;

[DbContext(typeof(DrasaLioContext))]
[Migration("20220521155622_InitialMigration")]
public partial class InitialMigration : Migration
{
}
