using DrasaLio;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

#nullable disable

namespace DrasaLio.MigrationsSqlServer.Migrations
{
    [DbContext(typeof(DrasaLioContext))]
    [Migration("20220727204247_InitialMigration")]
    public partial class InitialMigration : Migration
    {
    }
}
