using Microsoft.EntityFrameworkCore.Migrations;
#nullable disable

namespace DrasaLio.MigrationsSQLite.Migrations
{
    public partial class InitialMigration : Migration
    {
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropForeignKey(
                name: "FK_Databases_Projects_ProjectId",
                table: "Databases");

            migrationBuilder.DropForeignKey(
                name: "FK_Fields_Projects_ProjectId",
                table: "Fields");

            migrationBuilder.DropForeignKey(
                name: "FK_Tables_Projects_ProjectId",
                table: "Tables");

            migrationBuilder.DropForeignKey(
                name: "FK_Fields_Tables_TableUId",
                table: "Fields");

            migrationBuilder.DropTable(
                name: "ConnectionSetting");

            migrationBuilder.DropTable(
                name: "CustomSettings");

            migrationBuilder.DropTable(
                name: "DataGroups");

            migrationBuilder.DropTable(
                name: "JoinExpression");

            migrationBuilder.DropTable(
                name: "JoinTrees");

            migrationBuilder.DropTable(
                name: "MetaDataRoles");

            migrationBuilder.DropTable(
                name: "Parameters");

            migrationBuilder.DropTable(
                name: "ResourceSettings");

            migrationBuilder.DropTable(
                name: "UserResources");

            migrationBuilder.DropTable(
                name: "Joins");

            migrationBuilder.DropTable(
                name: "StoredProcedures");

            migrationBuilder.DropTable(
                name: "Projects");

            migrationBuilder.DropTable(
                name: "Tables");

            migrationBuilder.DropTable(
                name: "Databases");

            migrationBuilder.DropTable(
                name: "Fields");
        }
    }
}
