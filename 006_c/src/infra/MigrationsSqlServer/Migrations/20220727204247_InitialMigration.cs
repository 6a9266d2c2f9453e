/*
 * Builds the SQL Server schema for project metadata through EF Core. Up creates a Projects table
 * of per-project settings first, then the tables that point at it, creating each referenced table
 * before the tables that refer to it. It then adds one index per foreign-key column, and finally
 * the two foreign keys into Tables from tables created earlier. Every table except
 * ConnectionSetting is keyed by an int identity column, and every foreign key targets one of those
 * int keys. Down reverses Up: it drops the four foreign keys that would block table drops, then
 * drops each table only once no remaining table refers to it.
 */
using Microsoft.EntityFrameworkCore.Migrations;

namespace DrasaLio.MigrationsSqlServer.Migrations
{
    public partial class InitialMigration : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Projects is created first because every other table except JoinExpression has a
            // foreign key to it, and SQL Server needs the referenced table to exist when an inline
            // constraint is created. The identity annotation "1, 1" means a seed of 1 and a step
            // of 1, so the first row gets Id 1 and the next gets 2. No bit or int column here has
            // a default value, so a raw INSERT must supply every non-nullable column. EF Core
            // sends the property's value for each one.
            migrationBuilder.CreateTable(
                name: "Projects",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    ADFSMetadataAddress = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    ADFSRealm = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    AllowAccessToReportsWhenNoAccessToFields = table.Column<bool>(type: "bit", nullable: false),
                    AllowMultipleDataSources = table.Column<bool>(type: "bit", nullable: false),
                    AllowPasswordResets = table.Column<bool>(type: "bit", nullable: false),
                    AlwaysAddDelimitersToNames = table.Column<bool>(type: "bit", nullable: false),
                    ApplicationIcon = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    ApplicationName = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    AutomaticValuesQuery = table.Column<bool>(type: "bit", nullable: false),
                    CompanyName = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    CompanyURL = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    CustomerPortalURL = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    DefaultApplicationView = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    DefaultAutoAddDistinct = table.Column<bool>(type: "bit", nullable: false),
                    DefaultConnectionString = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    DefaultDataGroup = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    DefaultHowToFilterUnfavoredTable = table.Column<int>(type: "int", nullable: false),
                    DefaultLanguage = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    DefaultProvider = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    DefaultTable = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    DemoEmailFromAddress = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    DemoEmailFromName = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    DemoEmailPassword = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    DemoEmailSMTPPort = table.Column<int>(type: "int", nullable: false),
                    DemoEmailSMTPServer = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    DemoEmailUseSSL = table.Column<bool>(type: "bit", nullable: false),
                    DemoEmailUserName = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    DemoVersionDays = table.Column<int>(type: "int", nullable: false),
                    DisableSlideToggles = table.Column<bool>(type: "bit", nullable: false),
                    DisplayAllDataGroup = table.Column<bool>(type: "bit", nullable: false),
                    DisplaySourceDatabaseField = table.Column<bool>(type: "bit", nullable: false),
                    EnableFavorites = table.Column<bool>(type: "bit", nullable: false),
                    EncryptConnectionStrings = table.Column<bool>(type: "bit", nullable: false),
                    EndUserHelpURL = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    FacebookAppID = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    FacebookAppSecret = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    FacebookID = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    GoogleClientID = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    GoogleClientSecret = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    ImpersonateSchedulerUser = table.Column<bool>(type: "bit", nullable: false),
                    IncludeJoinsInWhereClause = table.Column<bool>(type: "bit", nullable: false),
                    KnowledgebaseURL = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    LogOffRedirect = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    LogoImage = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    MaintenanceReminder = table.Column<bool>(type: "bit", nullable: false),
                    MaxLoginAttempts = table.Column<int>(type: "int", nullable: false),
                    MessagingPort = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    NewsFeedURL = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    OnlineUpdatesFile = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    OnlineUpdatesPassword = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    OnlineUpdatesURL = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    OnlineUpdatesUsername = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    OpenIdAuthority = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    OpenIdClientId = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    OpenIdClientSecret = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    ProjectID = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    QueryPerformsJoins = table.Column<bool>(type: "bit", nullable: false),
                    SalesEmail = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    SalesPhone = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    SendTicketsToSupportEmail = table.Column<bool>(type: "bit", nullable: false),
                    ShortApplicationName = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    SkipSchemaRetrieval = table.Column<bool>(type: "bit", nullable: false),
                    SupportContactInfo = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    SupportEmail = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    SupportMultiLanguages = table.Column<bool>(type: "bit", nullable: false),
                    SupportOnlineUpdates = table.Column<bool>(type: "bit", nullable: false),
                    SupportTenants = table.Column<bool>(type: "bit", nullable: false),
                    SupportURL = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    TenantIDField = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    TenantIDFieldType = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Timeout = table.Column<int>(type: "int", nullable: false),
                    TwitterConsumerKey = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    TwitterConsumerSecret = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    TwitterID = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    UseApplicationViewsByDefault = table.Column<bool>(type: "bit", nullable: false),
                    UseRtrimCollationForInMemoryJoins = table.Column<bool>(type: "bit", nullable: false),
                    UseWithNoLock = table.Column<bool>(type: "bit", nullable: false),
                    UsersCanRegister = table.Column<bool>(type: "bit", nullable: false)
                },
                constraints: table =>
                {
                    // Only Id is constrained. The Guid ProjectID column gets no key, unique rule
                    // or index in this migration, and every foreign key into Projects targets Id.
                    table.PrimaryKey("PK_Projects", x => x.Id);
                });

            // ConnectionSetting is the one table whose key is a Guid without an identity
            // annotation. SQL Server does not generate ID, so the caller must set it before
            // insert. ProjectInstanceId is nullable, so a row may exist without a project.
            migrationBuilder.CreateTable(
                name: "ConnectionSetting",
                columns: table => new
                {
                    ID = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    ConnectionString = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Encrypt = table.Column<bool>(type: "bit", nullable: false),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    ProjectInstanceId = table.Column<int>(type: "int", nullable: true),
                    ProviderName = table.Column<string>(type: "nvarchar(max)", nullable: true)
                },
                constraints: table =>
                {
                    // The primary key is on ID, the Guid column. The other tables here key on
                    // their int Id or UId column instead.
                    table.PrimaryKey("PK_ConnectionSetting", x => x.ID);
                    // With no onDelete argument this constraint is NO ACTION. Deleting a Projects
                    // row still referenced by a ConnectionSetting row fails instead of removing or
                    // nulling that row.
                    table.ForeignKey(
                        name: "FK_ConnectionSetting_Projects_ProjectInstanceId",
                        column: x => x.ProjectInstanceId,
                        principalTable: "Projects",
                        principalColumn: "Id");
                });

            // ProjectId is non-nullable here, unlike most ProjectId columns in this migration, so
            // every custom setting must belong to an existing project.
            migrationBuilder.CreateTable(
                name: "CustomSettings",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    ProjectId = table.Column<int>(type: "int", nullable: false),
                    Caption = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    DefaultValue = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Type = table.Column<string>(type: "nvarchar(max)", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_CustomSettings", x => x.Id);
                    // Cascade means deleting a project deletes its CustomSettings rows in the same
                    // statement.
                    table.ForeignKey(
                        name: "FK_CustomSettings_Projects_ProjectId",
                        column: x => x.ProjectId,
                        principalTable: "Projects",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Databases is created before Tables because Tables.DatabaseUId references it. Each
            // row has both the identity key UId and a separate, unconstrained Guid ID.
            migrationBuilder.CreateTable(
                name: "Databases",
                columns: table => new
                {
                    UId = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    DatabaseSharingConnectionUId = table.Column<int>(type: "int", nullable: true),
                    ProjectId = table.Column<int>(type: "int", nullable: true),
                    Active = table.Column<bool>(type: "bit", nullable: false),
                    BeginDelimiter = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Changed = table.Column<bool>(type: "bit", nullable: false),
                    ConnectionString = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    ConnectionType = table.Column<int>(type: "int", nullable: false),
                    EndDelimiter = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    ID = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    Loading = table.Column<bool>(type: "bit", nullable: false),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Order = table.Column<int>(type: "int", nullable: false),
                    Updated = table.Column<DateTime>(type: "datetime2", nullable: false),
                    UserDefined = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Version = table.Column<string>(type: "nvarchar(max)", nullable: true)
                },
                constraints: table =>
                {
                    // UId is the key that both the self-reference below and Tables.DatabaseUId
                    // point at, not the Guid ID column.
                    table.PrimaryKey("PK_Databases", x => x.UId);
                    // A Databases row may point to another Databases row through the nullable
                    // DatabaseSharingConnectionUId. The constraint is NO ACTION, so a row that
                    // others point to cannot be deleted until those rows are cleared. SQL Server
                    // does not accept CASCADE on a self-referencing key, because the delete could
                    // loop back to the same table.
                    table.ForeignKey(
                        name: "FK_Databases_Databases_DatabaseSharingConnectionUId",
                        column: x => x.DatabaseSharingConnectionUId,
                        principalTable: "Databases",
                        principalColumn: "UId");
                    // This cascade starts the chain Projects → Databases → Tables → Fields.
                    // Deleting a project removes its databases, then their tables, then those
                    // tables' fields. ProjectId is nullable, so a row with NULL ProjectId is tied
                    // to no project and no project delete reaches it.
                    table.ForeignKey(
                        name: "FK_Databases_Projects_ProjectId",
                        column: x => x.ProjectId,
                        principalTable: "Projects",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Joins records ParentTableID and ChildTableID as Guids with no foreign key, so the
            // database accepts any Guid there. ParentFields and ChildFields are free text.
            // Deleting rows elsewhere never updates these columns.
            migrationBuilder.CreateTable(
                name: "Joins",
                columns: table => new
                {
                    UId = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    ProjectId = table.Column<int>(type: "int", nullable: true),
                    Changed = table.Column<bool>(type: "bit", nullable: false),
                    ChildFields = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    ChildTableID = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    ComplexExpression = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    HowToFilterUnfavoredTable = table.Column<int>(type: "int", nullable: false),
                    ID = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    JoinType = table.Column<int>(type: "int", nullable: false),
                    Loading = table.Column<bool>(type: "bit", nullable: false),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    ParentFields = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    ParentTableID = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    Updated = table.Column<DateTime>(type: "datetime2", nullable: false),
                    UserDefined = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Version = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Weight = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    // The key is UId, which JoinExpression.JoinUId references. The Guid ID column
                    // is not referenced by any constraint.
                    table.PrimaryKey("PK_Joins", x => x.UId);
                    // Cascade from Projects removes a project's joins. Through the JoinExpression
                    // cascade, it also removes each join's expressions.
                    table.ForeignKey(
                        name: "FK_Joins_Projects_ProjectId",
                        column: x => x.ProjectId,
                        principalTable: "Projects",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // _joinIDs and _tableIDs are plain nvarchar(max) text, not relations. Deleting a Joins
            // or Tables row leaves any ids written in these strings unchanged, and the database
            // does not check them.
            migrationBuilder.CreateTable(
                name: "JoinTrees",
                columns: table => new
                {
                    UId = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    ProjectId = table.Column<int>(type: "int", nullable: true),
                    Changed = table.Column<bool>(type: "bit", nullable: false),
                    ID = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    Loading = table.Column<bool>(type: "bit", nullable: false),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Updated = table.Column<DateTime>(type: "datetime2", nullable: false),
                    UserDefined = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Version = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    _joinIDs = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    _tableIDs = table.Column<string>(type: "nvarchar(max)", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_JoinTrees", x => x.UId);
                    // Cascade: a project delete removes its join trees. Rows with NULL ProjectId
                    // are not affected.
                    table.ForeignKey(
                        name: "FK_JoinTrees_Projects_ProjectId",
                        column: x => x.ProjectId,
                        principalTable: "Projects",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // MetaDataRoles has the same bookkeeping columns as the other metadata tables
            // (Changed, Loading, Updated, UserDefined, Version), plus the Internal flag. The
            // MetaDataRoles text columns in Fields and Tables are not tied to this table by any
            // foreign key.
            migrationBuilder.CreateTable(
                name: "MetaDataRoles",
                columns: table => new
                {
                    UId = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    ProjectId = table.Column<int>(type: "int", nullable: true),
                    Changed = table.Column<bool>(type: "bit", nullable: false),
                    ID = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    Internal = table.Column<bool>(type: "bit", nullable: false),
                    Loading = table.Column<bool>(type: "bit", nullable: false),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Updated = table.Column<DateTime>(type: "datetime2", nullable: false),
                    UserDefined = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Version = table.Column<string>(type: "nvarchar(max)", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_MetaDataRoles", x => x.UId);
                    // Cascade: deleting a project removes its role rows. It does not alter the
                    // MetaDataRoles text stored on Fields or Tables rows.
                    table.ForeignKey(
                        name: "FK_MetaDataRoles_Projects_ProjectId",
                        column: x => x.ProjectId,
                        principalTable: "Projects",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // ResourceSettings links to a project through the nullable ProjectInstanceId, as
            // ConnectionSetting does, rather than through a ProjectId column.
            migrationBuilder.CreateTable(
                name: "ResourceSettings",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    LocaleMainCulture = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    ProjectInstanceId = table.Column<int>(type: "int", nullable: true),
                    ResourceMainCulture = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    ResourcePath = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    ResourcePrefix = table.Column<string>(type: "nvarchar(max)", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ResourceSettings", x => x.Id);
                    // NO ACTION, as with ConnectionSetting. A project cannot be deleted while a
                    // ResourceSettings row still names it; the row must be removed or its
                    // ProjectInstanceId set to NULL first.
                    table.ForeignKey(
                        name: "FK_ResourceSettings_Projects_ProjectInstanceId",
                        column: x => x.ProjectInstanceId,
                        principalTable: "Projects",
                        principalColumn: "Id");
                });

            // StoredProcedures is created before Parameters, whose StoredProcedureUId column
            // references it.
            migrationBuilder.CreateTable(
                name: "StoredProcedures",
                columns: table => new
                {
                    UId = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    ProjectId = table.Column<int>(type: "int", nullable: true),
                    Changed = table.Column<bool>(type: "bit", nullable: false),
                    ID = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    Loading = table.Column<bool>(type: "bit", nullable: false),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Updated = table.Column<DateTime>(type: "datetime2", nullable: false),
                    UserDefined = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Version = table.Column<string>(type: "nvarchar(max)", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_StoredProcedures", x => x.UId);
                    // Cascade from Projects removes a project's stored procedures. That cascade
                    // still fails if a Parameters row points at one of them, because the
                    // Parameters key below is NO ACTION.
                    table.ForeignKey(
                        name: "FK_StoredProcedures_Projects_ProjectId",
                        column: x => x.ProjectId,
                        principalTable: "Projects",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Rights is a plain int, and ProjectId is required. Each row belongs to exactly one
            // existing project.
            migrationBuilder.CreateTable(
                name: "UserResources",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    ProjectId = table.Column<int>(type: "int", nullable: false),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Rights = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_UserResources", x => x.Id);
                    // Cascade: deleting a project deletes its UserResources rows.
                    table.ForeignKey(
                        name: "FK_UserResources_Projects_ProjectId",
                        column: x => x.ProjectId,
                        principalTable: "Projects",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // JoinExpression is created after Joins because its only foreign key targets
            // Joins.UId. It is the one table with no link to Projects.
            migrationBuilder.CreateTable(
                name: "JoinExpression",
                columns: table => new
                {
                    UId = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    JoinUId = table.Column<int>(type: "int", nullable: true),
                    ChildFieldID = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    ParentFieldID = table.Column<string>(type: "nvarchar(max)", nullable: true)
                },
                constraints: table =>
                {
                    // UId is an identity key; ChildFieldID and ParentFieldID are text columns that
                    // no constraint checks.
                    table.PrimaryKey("PK_JoinExpression", x => x.UId);
                    // Cascade: deleting a Joins row removes its expressions. Since Joins cascades
                    // from Projects, a project delete reaches JoinExpression through two levels.
                    // Rows with NULL JoinUId belong to no join and are never cascaded.
                    table.ForeignKey(
                        name: "FK_JoinExpression_Joins_JoinUId",
                        column: x => x.JoinUId,
                        principalTable: "Joins",
                        principalColumn: "UId",
                        onDelete: ReferentialAction.Cascade);
                });

            // Parameters refers both to Projects and to StoredProcedures. Both columns are
            // nullable, so a parameter may belong to a project, a procedure, both or neither.
            migrationBuilder.CreateTable(
                name: "Parameters",
                columns: table => new
                {
                    UId = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    ProjectId = table.Column<int>(type: "int", nullable: true),
                    Caption = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Direction = table.Column<int>(type: "int", nullable: false),
                    ID = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    MultiValue = table.Column<bool>(type: "bit", nullable: false),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    SerializedType = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    StoredProcedureUId = table.Column<int>(type: "int", nullable: true)
                },
                constraints: table =>
                {
                    // UId is the identity key. The Guid ID column and the text SerializedType are
                    // not constrained.
                    table.PrimaryKey("PK_Parameters", x => x.UId);
                    // NO ACTION here avoids a second cascade path. StoredProcedures already
                    // cascades from Projects, and if both keys on Parameters cascaded, SQL Server
                    // would reject the table for having multiple cascade paths from Projects. A
                    // project with parameters that point straight at it cannot be deleted until
                    // those rows are removed.
                    table.ForeignKey(
                        name: "FK_Parameters_Projects_ProjectId",
                        column: x => x.ProjectId,
                        principalTable: "Projects",
                        principalColumn: "Id");
                    // NO ACTION: deleting a stored procedure, directly or through the project
                    // cascade, fails while any Parameters row still has its UId in
                    // StoredProcedureUId.
                    table.ForeignKey(
                        name: "FK_Parameters_StoredProcedures_StoredProcedureUId",
                        column: x => x.StoredProcedureUId,
                        principalTable: "StoredProcedures",
                        principalColumn: "UId");
                });

            // DataGroups is created before Tables, so the foreign key for TableUId cannot be
            // declared inline here; it is added by AddForeignKey once Tables exists.
            // DefaultAppView and DefaultTable are non-nullable Guids with no foreign key, so
            // inserts must supply a value but the database does not check what it refers to.
            migrationBuilder.CreateTable(
                name: "DataGroups",
                columns: table => new
                {
                    UId = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    ProjectId = table.Column<int>(type: "int", nullable: true),
                    Changed = table.Column<bool>(type: "bit", nullable: false),
                    DefaultAppView = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    DefaultTable = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    ID = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    Loading = table.Column<bool>(type: "bit", nullable: false),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    TableUId = table.Column<int>(type: "int", nullable: true),
                    Updated = table.Column<DateTime>(type: "datetime2", nullable: false),
                    UserDefined = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Version = table.Column<string>(type: "nvarchar(max)", nullable: true)
                },
                constraints: table =>
                {
                    // Only the primary key is set here. The TableUId constraint comes later, after
                    // Tables exists.
                    table.PrimaryKey("PK_DataGroups", x => x.UId);
                    // Cascade from Projects removes a project's data groups. The later TableUId
                    // key is NO ACTION, so it does not remove them when a table goes.
                    table.ForeignKey(
                        name: "FK_DataGroups_Projects_ProjectId",
                        column: x => x.ProjectId,
                        principalTable: "Projects",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Fields stores more than one entity type in one table: Discriminator is the EF Core
            // table-per-hierarchy column naming each row's type. Expression, ExpressionType and
            // UserDefinedFormula are nullable, so rows of a type without those properties store
            // NULL. TableUId is required, but its foreign key is added after Tables exists,
            // because Tables also points back at Fields through FieldUId.
            migrationBuilder.CreateTable(
                name: "Fields",
                columns: table => new
                {
                    UId = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    ProjectId = table.Column<int>(type: "int", nullable: true),
                    TableUId = table.Column<int>(type: "int", nullable: false),
                    AllowValues = table.Column<bool>(type: "bit", nullable: false),
                    AppearsInTableIDs = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Caption = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Changed = table.Column<bool>(type: "bit", nullable: false),
                    Comments = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    ContentType = table.Column<int>(type: "int", nullable: false),
                    DefaultSummaryType = table.Column<int>(type: "int", nullable: false),
                    Discriminator = table.Column<string>(type: "nvarchar(21)", maxLength: 21, nullable: false),
                    Favorite = table.Column<bool>(type: "bit", nullable: false),
                    FieldName = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    FieldRefs = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Filterable = table.Column<bool>(type: "bit", nullable: false),
                    Format = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Heading = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    ID = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    Loading = table.Column<bool>(type: "bit", nullable: false),
                    MetaDataRoles = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Order = table.Column<int>(type: "int", nullable: false),
                    PluginData = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Reportable = table.Column<bool>(type: "bit", nullable: false),
                    Sortable = table.Column<bool>(type: "bit", nullable: false),
                    TenantID = table.Column<Guid>(type: "uniqueidentifier", nullable: true),
                    Updated = table.Column<DateTime>(type: "datetime2", nullable: false),
                    UserDefined = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    ValueConverter = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    ValuesMethod = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Version = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    _dataType = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    _outputDataType = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Expression = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    ExpressionType = table.Column<int>(type: "int", nullable: true),
                    UserDefinedFormula = table.Column<bool>(type: "bit", nullable: true)
                },
                constraints: table =>
                {
                    // UId is the key that Tables.FieldUId refers to.
                    table.PrimaryKey("PK_Fields", x => x.UId);
                    // NO ACTION because Fields is already reached by the cascade Projects →
                    // Databases → Tables → Fields. A direct cascade from Projects would give SQL
                    // Server a second path and it would refuse the constraint. A project still
                    // named directly by a field cannot be deleted unless the cascade removes that
                    // field in the same statement.
                    table.ForeignKey(
                        name: "FK_Fields_Projects_ProjectId",
                        column: x => x.ProjectId,
                        principalTable: "Projects",
                        principalColumn: "Id");
                });

            // Tables is created last because it refers to Databases, Fields, Projects and itself.
            // All of those must exist before its inline constraints are built. DatabaseUId is
            // required; OriginalTableUId, FieldUId and ProjectId are optional.
            migrationBuilder.CreateTable(
                name: "Tables",
                columns: table => new
                {
                    UId = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    DatabaseUId = table.Column<int>(type: "int", nullable: false),
                    OriginalTableUId = table.Column<int>(type: "int", nullable: true),
                    ProjectId = table.Column<int>(type: "int", nullable: true),
                    Caption = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Changed = table.Column<bool>(type: "bit", nullable: false),
                    DataGroupIDs = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Favorite = table.Column<bool>(type: "bit", nullable: false),
                    FieldUId = table.Column<int>(type: "int", nullable: true),
                    ID = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    Loading = table.Column<bool>(type: "bit", nullable: false),
                    MetaDataRoles = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    NoRefresh = table.Column<bool>(type: "bit", nullable: false),
                    Plugin = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    PluginData = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Reportable = table.Column<bool>(type: "bit", nullable: false),
                    Schema = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    SubtableFilter = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    TableName = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Updated = table.Column<DateTime>(type: "datetime2", nullable: false),
                    UserDefined = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Version = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Virtual = table.Column<bool>(type: "bit", nullable: false)
                },
                constraints: table =>
                {
                    // UId is referenced by DataGroups.TableUId, Fields.TableUId and this table's
                    // own OriginalTableUId.
                    table.PrimaryKey("PK_Tables", x => x.UId);
                    // Cascade: deleting a Databases row removes its tables. Through the later
                    // Fields key, it also removes their fields.
                    table.ForeignKey(
                        name: "FK_Tables_Databases_DatabaseUId",
                        column: x => x.DatabaseUId,
                        principalTable: "Databases",
                        principalColumn: "UId",
                        onDelete: ReferentialAction.Cascade);
                    // NO ACTION: a Fields row cannot be deleted, directly or by cascade, while a
                    // Tables row that remains after the statement still points at it through
                    // FieldUId.
                    table.ForeignKey(
                        name: "FK_Tables_Fields_FieldUId",
                        column: x => x.FieldUId,
                        principalTable: "Fields",
                        principalColumn: "UId");
                    // NO ACTION for the same reason as on Fields. Tables is already reached from
                    // Projects through Databases, so a direct cascade would be a second path.
                    table.ForeignKey(
                        name: "FK_Tables_Projects_ProjectId",
                        column: x => x.ProjectId,
                        principalTable: "Projects",
                        principalColumn: "Id");
                    // A table may name another Tables row as its original. NO ACTION means the
                    // referenced row cannot be deleted while a remaining row still points at it.
                    // SQL Server would not accept CASCADE on this self-reference.
                    table.ForeignKey(
                        name: "FK_Tables_Tables_OriginalTableUId",
                        column: x => x.OriginalTableUId,
                        principalTable: "Tables",
                        principalColumn: "UId");
                });

            // One non-unique index is created for each foreign-key column, since SQL Server does
            // not index foreign keys on its own. These indexes speed joins on the column and the
            // lookups SQL Server runs when a referenced row is deleted. They come after all
            // CreateTable calls because each needs its table to exist.
            migrationBuilder.CreateIndex(
                name: "IX_ConnectionSetting_ProjectInstanceId",
                table: "ConnectionSetting",
                column: "ProjectInstanceId");

            migrationBuilder.CreateIndex(
                name: "IX_CustomSettings_ProjectId",
                table: "CustomSettings",
                column: "ProjectId");

            // This index covers the self-reference on Databases, so deleting a Databases row can
            // quickly find rows that still point at it.
            migrationBuilder.CreateIndex(
                name: "IX_Databases_DatabaseSharingConnectionUId",
                table: "Databases",
                column: "DatabaseSharingConnectionUId");

            migrationBuilder.CreateIndex(
                name: "IX_Databases_ProjectId",
                table: "Databases",
                column: "ProjectId");

            migrationBuilder.CreateIndex(
                name: "IX_DataGroups_ProjectId",
                table: "DataGroups",
                column: "ProjectId");

            // This index is built before its foreign key exists; the constraint is added near the
            // end of Up on the same TableUId column.
            migrationBuilder.CreateIndex(
                name: "IX_DataGroups_TableUId",
                table: "DataGroups",
                column: "TableUId");

            migrationBuilder.CreateIndex(
                name: "IX_Fields_ProjectId",
                table: "Fields",
                column: "ProjectId");

            // Fields.TableUId gets its index here, and its cascading foreign key at the end. A
            // cascade from Tables then finds child fields through this index.
            migrationBuilder.CreateIndex(
                name: "IX_Fields_TableUId",
                table: "Fields",
                column: "TableUId");

            migrationBuilder.CreateIndex(
                name: "IX_JoinExpression_JoinUId",
                table: "JoinExpression",
                column: "JoinUId");

            migrationBuilder.CreateIndex(
                name: "IX_Joins_ProjectId",
                table: "Joins",
                column: "ProjectId");

            migrationBuilder.CreateIndex(
                name: "IX_JoinTrees_ProjectId",
                table: "JoinTrees",
                column: "ProjectId");

            migrationBuilder.CreateIndex(
                name: "IX_MetaDataRoles_ProjectId",
                table: "MetaDataRoles",
                column: "ProjectId");

            migrationBuilder.CreateIndex(
                name: "IX_Parameters_ProjectId",
                table: "Parameters",
                column: "ProjectId");

            migrationBuilder.CreateIndex(
                name: "IX_Parameters_StoredProcedureUId",
                table: "Parameters",
                column: "StoredProcedureUId");

            migrationBuilder.CreateIndex(
                name: "IX_ResourceSettings_ProjectInstanceId",
                table: "ResourceSettings",
                column: "ProjectInstanceId");

            migrationBuilder.CreateIndex(
                name: "IX_StoredProcedures_ProjectId",
                table: "StoredProcedures",
                column: "ProjectId");

            // Tables has four indexed foreign-key columns (DatabaseUId, FieldUId, OriginalTableUId
            // and ProjectId), one index each.
            migrationBuilder.CreateIndex(
                name: "IX_Tables_DatabaseUId",
                table: "Tables",
                column: "DatabaseUId");

            migrationBuilder.CreateIndex(
                name: "IX_Tables_FieldUId",
                table: "Tables",
                column: "FieldUId");

            // This indexes the self-reference on Tables, used when checking whether a table being
            // deleted is still named as another table's original.
            migrationBuilder.CreateIndex(
                name: "IX_Tables_OriginalTableUId",
                table: "Tables",
                column: "OriginalTableUId");

            migrationBuilder.CreateIndex(
                name: "IX_Tables_ProjectId",
                table: "Tables",
                column: "ProjectId");

            // UserResources.ProjectId is indexed like the others. This is the last index, and the
            // constraints left to add are the two that point into Tables.
            migrationBuilder.CreateIndex(
                name: "IX_UserResources_ProjectId",
                table: "UserResources",
                column: "ProjectId");

            // Added only now because DataGroups was created before Tables. NO ACTION: a Tables row
            // cannot be deleted, directly or by the cascade from Databases, while a DataGroups row
            // still has its UId in TableUId.
            migrationBuilder.AddForeignKey(
                name: "FK_DataGroups_Tables_TableUId",
                table: "DataGroups",
                column: "TableUId",
                principalTable: "Tables",
                principalColumn: "UId");

            // This is the other half of the Fields/Tables mutual reference, added once both tables
            // exist. Cascade completes the chain. For example, deleting Databases row 3 removes
            // every Tables row with DatabaseUId 3, then every Fields row with one of those
            // TableUId values. A NO ACTION reference from a surviving row, such as
            // DataGroups.TableUId or another table's FieldUId, makes the whole delete fail.
            migrationBuilder.AddForeignKey(
                name: "FK_Fields_Tables_TableUId",
                table: "Fields",
                column: "TableUId",
                principalTable: "Tables",
                principalColumn: "UId",
                onDelete: ReferentialAction.Cascade);
        }

        /// <summary>
        /// Reverses Up and discards all rows in these tables. SQL Server refuses to drop a table
        /// that another table's foreign key still references, so each table is dropped only after
        /// every constraint pointing at it is gone. A table's own foreign keys and indexes are
        /// removed along with it.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Projects is dropped before Databases, Fields and Tables, so these three keys into
            // Projects are removed first. They are dropped one at a time to keep Projects free of
            // references. Every other key into Projects belongs to a table that is dropped before
            // Projects.
            migrationBuilder.DropForeignKey(
                name: "FK_Databases_Projects_ProjectId",
                table: "Databases");

            migrationBuilder.DropForeignKey(
                name: "FK_Fields_Projects_ProjectId",
                table: "Fields");

            migrationBuilder.DropForeignKey(
                name: "FK_Tables_Projects_ProjectId",
                table: "Tables");

            // Tables is dropped before Fields, so this Fields-to-Tables key must go first. The
            // reverse key, Tables.FieldUId, needs no separate drop because it disappears with
            // Tables.
            migrationBuilder.DropForeignKey(
                name: "FK_Fields_Tables_TableUId",
                table: "Fields");

            // Tables that nothing references are dropped first. JoinExpression is dropped before
            // Joins and Parameters before StoredProcedures, so each dependent goes before the
            // table it points at.
            migrationBuilder.DropTable(
                name: "ConnectionSetting");

            migrationBuilder.DropTable(
                name: "CustomSettings");

            // DataGroups goes early because its TableUId key into Tables would otherwise block
            // dropping Tables.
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

            // Joins can be dropped now that JoinExpression, the only table referencing it, is
            // gone.
            migrationBuilder.DropTable(
                name: "Joins");

            // StoredProcedures follows Parameters, which held the only foreign key into it.
            migrationBuilder.DropTable(
                name: "StoredProcedures");

            // By this point every remaining reference to Projects has been removed, either with
            // its table or by the DropForeignKey calls above.
            migrationBuilder.DropTable(
                name: "Projects");

            // Tables is dropped before Databases, which it references, and before Fields, which
            // its FieldUId references. Its self-reference and its key to Databases go with it.
            migrationBuilder.DropTable(
                name: "Tables");

            // With Tables gone, only Databases' own self-reference points at it, and dropping the
            // table removes that constraint too.
            migrationBuilder.DropTable(
                name: "Databases");

            // Fields is dropped last: its only inbound reference, Tables.FieldUId, went away with
            // Tables, and its key into Projects was dropped at the start.
            migrationBuilder.DropTable(
                name: "Fields");
        }
    }
}
