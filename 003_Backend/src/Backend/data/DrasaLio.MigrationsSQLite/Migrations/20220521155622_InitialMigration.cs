/*
 * Builds the whole SQLite schema for project metadata in one EF Core migration: Up creates a
 * Projects table, the tables that hang off it, one index per foreign-key column and two late
 * foreign keys, and Down removes all of it again. Up creates each principal table before the
 * tables that point at it, except for the cycle between Tables, Fields and DataGroups, which it
 * breaks by creating Fields and DataGroups without their Tables keys and adding those keys at the
 * very end. Down first drops the foreign keys that tie Projects and that cycle together, then
 * drops each table before any table it still references. Most tables carry an autoincrement
 * integer key that the foreign keys use, plus a separate Guid ID column that no constraint makes
 * unique.
 */
using Microsoft.EntityFrameworkCore.Migrations;
#nullable disable

namespace DrasaLio.MigrationsSQLite.Migrations
{
    public partial class InitialMigration : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Projects is created first because every table created after it except JoinExpression
            // has a foreign key to its Id. Its Id is the integer that those keys use; ProjectID is
            // a separate non-null Guid with no unique index, so the database accepts two projects
            // with the same ProjectID. The bool columns are stored as INTEGER 0 or 1 and the Guid
            // columns as TEXT. All int and bool columns here are non-null, so each insert must
            // carry a value for every one of them.
            migrationBuilder.CreateTable(
                name: "Projects",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ADFSMetadataAddress = table.Column<string>(type: "TEXT", nullable: true),
                    ADFSRealm = table.Column<string>(type: "TEXT", nullable: true),
                    AllowAccessToReportsWhenNoAccessToFields = table.Column<bool>(type: "INTEGER", nullable: false),
                    AllowMultipleDataSources = table.Column<bool>(type: "INTEGER", nullable: false),
                    AllowPasswordResets = table.Column<bool>(type: "INTEGER", nullable: false),
                    AlwaysAddDelimitersToNames = table.Column<bool>(type: "INTEGER", nullable: false),
                    ApplicationIcon = table.Column<string>(type: "TEXT", nullable: true),
                    ApplicationName = table.Column<string>(type: "TEXT", nullable: true),
                    AutomaticValuesQuery = table.Column<bool>(type: "INTEGER", nullable: false),
                    CompanyName = table.Column<string>(type: "TEXT", nullable: true),
                    CompanyURL = table.Column<string>(type: "TEXT", nullable: true),
                    CustomerPortalURL = table.Column<string>(type: "TEXT", nullable: true),
                    DefaultApplicationView = table.Column<string>(type: "TEXT", nullable: true),
                    DefaultAutoAddDistinct = table.Column<bool>(type: "INTEGER", nullable: false),
                    DefaultConnectionString = table.Column<string>(type: "TEXT", nullable: true),
                    DefaultDataGroup = table.Column<string>(type: "TEXT", nullable: true),
                    DefaultHowToFilterUnfavoredTable = table.Column<int>(type: "INTEGER", nullable: false),
                    DefaultLanguage = table.Column<string>(type: "TEXT", nullable: true),
                    DefaultProvider = table.Column<string>(type: "TEXT", nullable: true),
                    DefaultTable = table.Column<string>(type: "TEXT", nullable: true),
                    DemoEmailFromAddress = table.Column<string>(type: "TEXT", nullable: true),
                    DemoEmailFromName = table.Column<string>(type: "TEXT", nullable: true),
                    DemoEmailPassword = table.Column<string>(type: "TEXT", nullable: true),
                    DemoEmailSMTPPort = table.Column<int>(type: "INTEGER", nullable: false),
                    DemoEmailSMTPServer = table.Column<string>(type: "TEXT", nullable: true),
                    DemoEmailUseSSL = table.Column<bool>(type: "INTEGER", nullable: false),
                    DemoEmailUserName = table.Column<string>(type: "TEXT", nullable: true),
                    DemoVersionDays = table.Column<int>(type: "INTEGER", nullable: false),
                    DisableSlideToggles = table.Column<bool>(type: "INTEGER", nullable: false),
                    DisplayAllDataGroup = table.Column<bool>(type: "INTEGER", nullable: false),
                    DisplaySourceDatabaseField = table.Column<bool>(type: "INTEGER", nullable: false),
                    EnableFavorites = table.Column<bool>(type: "INTEGER", nullable: false),
                    EncryptConnectionStrings = table.Column<bool>(type: "INTEGER", nullable: false),
                    EndUserHelpURL = table.Column<string>(type: "TEXT", nullable: true),
                    FacebookAppID = table.Column<string>(type: "TEXT", nullable: true),
                    FacebookAppSecret = table.Column<string>(type: "TEXT", nullable: true),
                    FacebookID = table.Column<string>(type: "TEXT", nullable: true),
                    GoogleClientID = table.Column<string>(type: "TEXT", nullable: true),
                    GoogleClientSecret = table.Column<string>(type: "TEXT", nullable: true),
                    ImpersonateSchedulerUser = table.Column<bool>(type: "INTEGER", nullable: false),
                    IncludeJoinsInWhereClause = table.Column<bool>(type: "INTEGER", nullable: false),
                    KnowledgebaseURL = table.Column<string>(type: "TEXT", nullable: true),
                    LogOffRedirect = table.Column<string>(type: "TEXT", nullable: true),
                    LogoImage = table.Column<string>(type: "TEXT", nullable: true),
                    MaintenanceReminder = table.Column<bool>(type: "INTEGER", nullable: false),
                    MaxLoginAttempts = table.Column<int>(type: "INTEGER", nullable: false),
                    MessagingPort = table.Column<string>(type: "TEXT", nullable: true),
                    NewsFeedURL = table.Column<string>(type: "TEXT", nullable: true),
                    OnlineUpdatesFile = table.Column<string>(type: "TEXT", nullable: true),
                    OnlineUpdatesPassword = table.Column<string>(type: "TEXT", nullable: true),
                    OnlineUpdatesURL = table.Column<string>(type: "TEXT", nullable: true),
                    OnlineUpdatesUsername = table.Column<string>(type: "TEXT", nullable: true),
                    OpenIdAuthority = table.Column<string>(type: "TEXT", nullable: true),
                    OpenIdClientId = table.Column<string>(type: "TEXT", nullable: true),
                    OpenIdClientSecret = table.Column<string>(type: "TEXT", nullable: true),
                    ProjectID = table.Column<Guid>(type: "TEXT", nullable: false),
                    QueryPerformsJoins = table.Column<bool>(type: "INTEGER", nullable: false),
                    SalesEmail = table.Column<string>(type: "TEXT", nullable: true),
                    SalesPhone = table.Column<string>(type: "TEXT", nullable: true),
                    SendTicketsToSupportEmail = table.Column<bool>(type: "INTEGER", nullable: false),
                    ShortApplicationName = table.Column<string>(type: "TEXT", nullable: true),
                    SkipSchemaRetrieval = table.Column<bool>(type: "INTEGER", nullable: false),
                    SupportContactInfo = table.Column<string>(type: "TEXT", nullable: true),
                    SupportEmail = table.Column<string>(type: "TEXT", nullable: true),
                    SupportMultiLanguages = table.Column<bool>(type: "INTEGER", nullable: false),
                    SupportOnlineUpdates = table.Column<bool>(type: "INTEGER", nullable: false),
                    SupportTenants = table.Column<bool>(type: "INTEGER", nullable: false),
                    SupportURL = table.Column<string>(type: "TEXT", nullable: true),
                    TenantIDField = table.Column<string>(type: "TEXT", nullable: true),
                    TenantIDFieldType = table.Column<string>(type: "TEXT", nullable: true),
                    Timeout = table.Column<int>(type: "INTEGER", nullable: false),
                    TwitterConsumerKey = table.Column<string>(type: "TEXT", nullable: true),
                    TwitterConsumerSecret = table.Column<string>(type: "TEXT", nullable: true),
                    TwitterID = table.Column<string>(type: "TEXT", nullable: true),
                    UseApplicationViewsByDefault = table.Column<bool>(type: "INTEGER", nullable: false),
                    UseRtrimCollationForInMemoryJoins = table.Column<bool>(type: "INTEGER", nullable: false),
                    UseWithNoLock = table.Column<bool>(type: "INTEGER", nullable: false),
                    UsersCanRegister = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // The "Sqlite:Autoincrement" annotation makes SQLite use AUTOINCREMENT for Id,
                    // so keys of deleted rows are not handed out again: with rows 1 to 5 present
                    // and row 5 deleted, the next insert gets 6, not 5. Every other autoincrement
                    // key in this migration behaves the same way.
                    table.PrimaryKey("PK_Projects", x => x.Id);
                });

            // ConnectionSetting is keyed by a Guid with no autoincrement, so the database never
            // generates its key; each insert must bring an ID that is not already in the table.
            migrationBuilder.CreateTable(
                name: "ConnectionSetting",
                columns: table => new
                {
                    ID = table.Column<Guid>(type: "TEXT", nullable: false),
                    ConnectionString = table.Column<string>(type: "TEXT", nullable: true),
                    Encrypt = table.Column<bool>(type: "INTEGER", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    ProjectInstanceId = table.Column<int>(type: "INTEGER", nullable: true),
                    ProviderName = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ConnectionSetting", x => x.ID);
                    // ProjectInstanceId is nullable and the key sets no onDelete, which EF Core
                    // migrations treat as NO ACTION. A setting may belong to no project, and
                    // deleting a Projects row that a setting still references is rejected while
                    // SQLite enforces foreign keys, instead of removing the setting.
                    table.ForeignKey(
                        name: "FK_ConnectionSetting_Projects_ProjectInstanceId",
                        column: x => x.ProjectInstanceId,
                        principalTable: "Projects",
                        principalColumn: "Id");
                });

            // CustomSettings has a non-null ProjectId, so every custom setting must belong to an
            // existing project from the moment it is inserted.
            migrationBuilder.CreateTable(
                name: "CustomSettings",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ProjectId = table.Column<int>(type: "INTEGER", nullable: false),
                    Caption = table.Column<string>(type: "TEXT", nullable: true),
                    DefaultValue = table.Column<string>(type: "TEXT", nullable: true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    Type = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_CustomSettings", x => x.Id);
                    // Cascade removes a project's custom settings with the project: deleting the
                    // Projects row with Id 3 also deletes every CustomSettings row whose ProjectId
                    // is 3.
                    table.ForeignKey(
                        name: "FK_CustomSettings_Projects_ProjectId",
                        column: x => x.ProjectId,
                        principalTable: "Projects",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Databases has both an autoincrement UId, which every foreign key below points at,
            // and a Guid ID with no unique index. Updated is declared TEXT, the column type EF
            // Core's SQLite provider uses for DateTime values.
            migrationBuilder.CreateTable(
                name: "Databases",
                columns: table => new
                {
                    UId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    DatabaseSharingConnectionUId = table.Column<int>(type: "INTEGER", nullable: true),
                    ProjectId = table.Column<int>(type: "INTEGER", nullable: true),
                    Active = table.Column<bool>(type: "INTEGER", nullable: false),
                    BeginDelimiter = table.Column<string>(type: "TEXT", nullable: true),
                    Changed = table.Column<bool>(type: "INTEGER", nullable: false),
                    ConnectionString = table.Column<string>(type: "TEXT", nullable: true),
                    ConnectionType = table.Column<int>(type: "INTEGER", nullable: false),
                    EndDelimiter = table.Column<string>(type: "TEXT", nullable: true),
                    ID = table.Column<Guid>(type: "TEXT", nullable: false),
                    Loading = table.Column<bool>(type: "INTEGER", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    Order = table.Column<int>(type: "INTEGER", nullable: false),
                    Updated = table.Column<DateTime>(type: "TEXT", nullable: false),
                    UserDefined = table.Column<string>(type: "TEXT", nullable: true),
                    Version = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Databases", x => x.UId);
                    // This self-reference lets a Databases row name another Databases row through
                    // DatabaseSharingConnectionUId. It is nullable and NO ACTION, so a row that
                    // another row still names this way cannot be deleted while foreign keys are
                    // enforced.
                    table.ForeignKey(
                        name: "FK_Databases_Databases_DatabaseSharingConnectionUId",
                        column: x => x.DatabaseSharingConnectionUId,
                        principalTable: "Databases",
                        principalColumn: "UId");
                    // ProjectId is nullable yet cascading: rows with a null ProjectId are
                    // untouched by project deletes, while deleting a project removes its databases
                    // and, through the cascading keys on Tables and Fields, those databases'
                    // tables and the tables' fields.
                    table.ForeignKey(
                        name: "FK_Databases_Projects_ProjectId",
                        column: x => x.ProjectId,
                        principalTable: "Projects",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // ParentTableID and ChildTableID are Guid columns with no foreign key, so the database
            // does not check that they name an existing table; ParentFields and ChildFields are
            // plain text with no link to Fields either.
            migrationBuilder.CreateTable(
                name: "Joins",
                columns: table => new
                {
                    UId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ProjectId = table.Column<int>(type: "INTEGER", nullable: true),
                    Changed = table.Column<bool>(type: "INTEGER", nullable: false),
                    ChildFields = table.Column<string>(type: "TEXT", nullable: true),
                    ChildTableID = table.Column<Guid>(type: "TEXT", nullable: false),
                    ComplexExpression = table.Column<string>(type: "TEXT", nullable: true),
                    HowToFilterUnfavoredTable = table.Column<int>(type: "INTEGER", nullable: false),
                    ID = table.Column<Guid>(type: "TEXT", nullable: false),
                    JoinType = table.Column<int>(type: "INTEGER", nullable: false),
                    Loading = table.Column<bool>(type: "INTEGER", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    ParentFields = table.Column<string>(type: "TEXT", nullable: true),
                    ParentTableID = table.Column<Guid>(type: "TEXT", nullable: false),
                    Updated = table.Column<DateTime>(type: "TEXT", nullable: false),
                    UserDefined = table.Column<string>(type: "TEXT", nullable: true),
                    Version = table.Column<string>(type: "TEXT", nullable: true),
                    Weight = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Joins", x => x.UId);
                    // Deleting a project cascades to its joins, and from each join through
                    // FK_JoinExpression_Joins_JoinUId to that join's expressions.
                    table.ForeignKey(
                        name: "FK_Joins_Projects_ProjectId",
                        column: x => x.ProjectId,
                        principalTable: "Projects",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // JoinTrees keeps the joins and tables it lists in the text columns _joinIDs and
            // _tableIDs, with no foreign key, so deleting a join or a table leaves the join trees
            // that list it unchanged.
            migrationBuilder.CreateTable(
                name: "JoinTrees",
                columns: table => new
                {
                    UId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ProjectId = table.Column<int>(type: "INTEGER", nullable: true),
                    Changed = table.Column<bool>(type: "INTEGER", nullable: false),
                    ID = table.Column<Guid>(type: "TEXT", nullable: false),
                    Loading = table.Column<bool>(type: "INTEGER", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    Updated = table.Column<DateTime>(type: "TEXT", nullable: false),
                    UserDefined = table.Column<string>(type: "TEXT", nullable: true),
                    Version = table.Column<string>(type: "TEXT", nullable: true),
                    _joinIDs = table.Column<string>(type: "TEXT", nullable: true),
                    _tableIDs = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_JoinTrees", x => x.UId);
                    table.ForeignKey(
                        name: "FK_JoinTrees_Projects_ProjectId",
                        column: x => x.ProjectId,
                        principalTable: "Projects",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // MetaDataRoles repeats the column set shared by Databases, Joins, JoinTrees,
            // StoredProcedures, DataGroups, Fields and Tables (UId, ProjectId, Changed, ID,
            // Loading, Name, Updated, UserDefined, Version) and adds only Internal.
            migrationBuilder.CreateTable(
                name: "MetaDataRoles",
                columns: table => new
                {
                    UId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ProjectId = table.Column<int>(type: "INTEGER", nullable: true),
                    Changed = table.Column<bool>(type: "INTEGER", nullable: false),
                    ID = table.Column<Guid>(type: "TEXT", nullable: false),
                    Internal = table.Column<bool>(type: "INTEGER", nullable: false),
                    Loading = table.Column<bool>(type: "INTEGER", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    Updated = table.Column<DateTime>(type: "TEXT", nullable: false),
                    UserDefined = table.Column<string>(type: "TEXT", nullable: true),
                    Version = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_MetaDataRoles", x => x.UId);
                    // Deleting a project cascades to its metadata roles; rows with a null
                    // ProjectId stay.
                    table.ForeignKey(
                        name: "FK_MetaDataRoles_Projects_ProjectId",
                        column: x => x.ProjectId,
                        principalTable: "Projects",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Like ConnectionSetting, ResourceSettings refers to the project through a nullable
            // ProjectInstanceId rather than ProjectId, and without cascade.
            migrationBuilder.CreateTable(
                name: "ResourceSettings",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    LocaleMainCulture = table.Column<string>(type: "TEXT", nullable: true),
                    ProjectInstanceId = table.Column<int>(type: "INTEGER", nullable: true),
                    ResourceMainCulture = table.Column<string>(type: "TEXT", nullable: true),
                    ResourcePath = table.Column<string>(type: "TEXT", nullable: true),
                    ResourcePrefix = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ResourceSettings", x => x.Id);
                    // Because this key is NO ACTION, a project's resource settings must be deleted
                    // or have their ProjectInstanceId cleared before the project can be deleted
                    // while foreign keys are enforced.
                    table.ForeignKey(
                        name: "FK_ResourceSettings_Projects_ProjectInstanceId",
                        column: x => x.ProjectInstanceId,
                        principalTable: "Projects",
                        principalColumn: "Id");
                });

            // StoredProcedures is created before Parameters because Parameters.StoredProcedureUId
            // points at its UId.
            migrationBuilder.CreateTable(
                name: "StoredProcedures",
                columns: table => new
                {
                    UId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ProjectId = table.Column<int>(type: "INTEGER", nullable: true),
                    Changed = table.Column<bool>(type: "INTEGER", nullable: false),
                    ID = table.Column<Guid>(type: "TEXT", nullable: false),
                    Loading = table.Column<bool>(type: "INTEGER", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    Updated = table.Column<DateTime>(type: "TEXT", nullable: false),
                    UserDefined = table.Column<string>(type: "TEXT", nullable: true),
                    Version = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_StoredProcedures", x => x.UId);
                    // Deleting a project cascades to its stored procedures, but the key from
                    // Parameters has no cascade, so a stored procedure that parameters still
                    // reference cannot be removed this way while foreign keys are enforced.
                    table.ForeignKey(
                        name: "FK_StoredProcedures_Projects_ProjectId",
                        column: x => x.ProjectId,
                        principalTable: "Projects",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // ProjectId and Rights are both non-null, so each user resource belongs to exactly one
            // existing project and always stores an integer rights value.
            migrationBuilder.CreateTable(
                name: "UserResources",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ProjectId = table.Column<int>(type: "INTEGER", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    Rights = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_UserResources", x => x.Id);
                    // Cascade removes a project's user resources together with the project.
                    table.ForeignKey(
                        name: "FK_UserResources_Projects_ProjectId",
                        column: x => x.ProjectId,
                        principalTable: "Projects",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // JoinExpression is created after Joins because JoinUId points at Joins.UId. It is the
            // only table besides Projects with no key to Projects, so it reaches a project only
            // through its join.
            migrationBuilder.CreateTable(
                name: "JoinExpression",
                columns: table => new
                {
                    UId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    JoinUId = table.Column<int>(type: "INTEGER", nullable: true),
                    ChildFieldID = table.Column<string>(type: "TEXT", nullable: true),
                    ParentFieldID = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_JoinExpression", x => x.UId);
                    // Cascade deletes a join's expressions with the join; since JoinUId is
                    // nullable, expressions with no join are untouched by join deletes.
                    table.ForeignKey(
                        name: "FK_JoinExpression_Joins_JoinUId",
                        column: x => x.JoinUId,
                        principalTable: "Joins",
                        principalColumn: "UId",
                        onDelete: ReferentialAction.Cascade);
                });

            // Parameters comes after StoredProcedures because StoredProcedureUId refers to it. A
            // parameter may also point at a project directly through ProjectId, and both keys are
            // nullable, so a parameter can belong to a project, a stored procedure, both or
            // neither.
            migrationBuilder.CreateTable(
                name: "Parameters",
                columns: table => new
                {
                    UId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ProjectId = table.Column<int>(type: "INTEGER", nullable: true),
                    Caption = table.Column<string>(type: "TEXT", nullable: true),
                    Direction = table.Column<int>(type: "INTEGER", nullable: false),
                    ID = table.Column<Guid>(type: "TEXT", nullable: false),
                    MultiValue = table.Column<bool>(type: "INTEGER", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    SerializedType = table.Column<string>(type: "TEXT", nullable: true),
                    StoredProcedureUId = table.Column<int>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Parameters", x => x.UId);
                    // Neither key from Parameters cascades: deleting a project or stored procedure
                    // that parameters still reference is rejected while foreign keys are enforced,
                    // unless those parameters are deleted or their keys cleared first.
                    table.ForeignKey(
                        name: "FK_Parameters_Projects_ProjectId",
                        column: x => x.ProjectId,
                        principalTable: "Projects",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_Parameters_StoredProcedures_StoredProcedureUId",
                        column: x => x.StoredProcedureUId,
                        principalTable: "StoredProcedures",
                        principalColumn: "UId");
                });

            // DataGroups is created before Tables, so TableUId gets only its column here; the
            // foreign key FK_DataGroups_Tables_TableUId is added at the end of Up once Tables
            // exists. DefaultAppView and DefaultTable are non-null Guid columns with no foreign
            // key, so the database does not check what they name.
            migrationBuilder.CreateTable(
                name: "DataGroups",
                columns: table => new
                {
                    UId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ProjectId = table.Column<int>(type: "INTEGER", nullable: true),
                    Changed = table.Column<bool>(type: "INTEGER", nullable: false),
                    DefaultAppView = table.Column<Guid>(type: "TEXT", nullable: false),
                    DefaultTable = table.Column<Guid>(type: "TEXT", nullable: false),
                    ID = table.Column<Guid>(type: "TEXT", nullable: false),
                    Loading = table.Column<bool>(type: "INTEGER", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    TableUId = table.Column<int>(type: "INTEGER", nullable: true),
                    Updated = table.Column<DateTime>(type: "TEXT", nullable: false),
                    UserDefined = table.Column<string>(type: "TEXT", nullable: true),
                    Version = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DataGroups", x => x.UId);
                    // Deleting a project cascades to its data groups.
                    table.ForeignKey(
                        name: "FK_DataGroups_Projects_ProjectId",
                        column: x => x.ProjectId,
                        principalTable: "Projects",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Fields must exist before Tables, whose FieldUId refers to it, yet its own TableUId
            // refers to Tables. The table is therefore created with only the TableUId column, and
            // FK_Fields_Tables_TableUId is added after Tables at the end of Up. TableUId is
            // non-null, so each field belongs to exactly one table.
            migrationBuilder.CreateTable(
                name: "Fields",
                columns: table => new
                {
                    UId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ProjectId = table.Column<int>(type: "INTEGER", nullable: true),
                    TableUId = table.Column<int>(type: "INTEGER", nullable: false),
                    AllowValues = table.Column<bool>(type: "INTEGER", nullable: false),
                    AppearsInTableIDs = table.Column<string>(type: "TEXT", nullable: true),
                    Caption = table.Column<string>(type: "TEXT", nullable: true),
                    Changed = table.Column<bool>(type: "INTEGER", nullable: false),
                    Comments = table.Column<string>(type: "TEXT", nullable: true),
                    ContentType = table.Column<int>(type: "INTEGER", nullable: false),
                    DefaultSummaryType = table.Column<int>(type: "INTEGER", nullable: false),
                    Discriminator = table.Column<string>(type: "TEXT", maxLength: 21, nullable: false),
                    Favorite = table.Column<bool>(type: "INTEGER", nullable: false),
                    FieldName = table.Column<string>(type: "TEXT", nullable: true),
                    FieldRefs = table.Column<string>(type: "TEXT", nullable: true),
                    Filterable = table.Column<bool>(type: "INTEGER", nullable: false),
                    Format = table.Column<string>(type: "TEXT", nullable: true),
                    Heading = table.Column<string>(type: "TEXT", nullable: true),
                    ID = table.Column<Guid>(type: "TEXT", nullable: false),
                    Loading = table.Column<bool>(type: "INTEGER", nullable: false),
                    MetaDataRoles = table.Column<string>(type: "TEXT", nullable: true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    Order = table.Column<int>(type: "INTEGER", nullable: false),
                    PluginData = table.Column<string>(type: "TEXT", nullable: true),
                    Reportable = table.Column<bool>(type: "INTEGER", nullable: false),
                    Sortable = table.Column<bool>(type: "INTEGER", nullable: false),
                    TenantID = table.Column<Guid>(type: "TEXT", nullable: true),
                    Updated = table.Column<DateTime>(type: "TEXT", nullable: false),
                    UserDefined = table.Column<string>(type: "TEXT", nullable: true),
                    ValueConverter = table.Column<string>(type: "TEXT", nullable: true),
                    ValuesMethod = table.Column<string>(type: "TEXT", nullable: true),
                    Version = table.Column<string>(type: "TEXT", nullable: true),
                    _dataType = table.Column<string>(type: "TEXT", nullable: true),
                    _outputDataType = table.Column<string>(type: "TEXT", nullable: true),
                    Expression = table.Column<string>(type: "TEXT", nullable: true),
                    ExpressionType = table.Column<int>(type: "INTEGER", nullable: true),
                    UserDefinedFormula = table.Column<bool>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    // Discriminator, non-null and length-limited, is the column EF Core fills with
                    // each row's entity type when several types share one table. Expression,
                    // ExpressionType and UserDefinedFormula are nullable so rows of types without
                    // those properties fit in the same table.
                    table.PrimaryKey("PK_Fields", x => x.UId);
                    // FK_Fields_Projects_ProjectId has no cascade; fields are deleted along with a
                    // project only through the Projects, Databases, Tables, Fields chain of
                    // cascading keys, not through this key.
                    table.ForeignKey(
                        name: "FK_Fields_Projects_ProjectId",
                        column: x => x.ProjectId,
                        principalTable: "Projects",
                        principalColumn: "Id");
                });

            // Tables is created last because it refers to Databases, Fields, Projects and itself,
            // and all of those must already exist for its foreign keys.
            migrationBuilder.CreateTable(
                name: "Tables",
                columns: table => new
                {
                    UId = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    DatabaseUId = table.Column<int>(type: "INTEGER", nullable: false),
                    OriginalTableUId = table.Column<int>(type: "INTEGER", nullable: true),
                    ProjectId = table.Column<int>(type: "INTEGER", nullable: true),
                    Caption = table.Column<string>(type: "TEXT", nullable: true),
                    Changed = table.Column<bool>(type: "INTEGER", nullable: false),
                    DataGroupIDs = table.Column<string>(type: "TEXT", nullable: true),
                    Favorite = table.Column<bool>(type: "INTEGER", nullable: false),
                    FieldUId = table.Column<int>(type: "INTEGER", nullable: true),
                    ID = table.Column<Guid>(type: "TEXT", nullable: false),
                    Loading = table.Column<bool>(type: "INTEGER", nullable: false),
                    MetaDataRoles = table.Column<string>(type: "TEXT", nullable: true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    NoRefresh = table.Column<bool>(type: "INTEGER", nullable: false),
                    Plugin = table.Column<string>(type: "TEXT", nullable: true),
                    PluginData = table.Column<string>(type: "TEXT", nullable: true),
                    Reportable = table.Column<bool>(type: "INTEGER", nullable: false),
                    Schema = table.Column<string>(type: "TEXT", nullable: true),
                    SubtableFilter = table.Column<string>(type: "TEXT", nullable: true),
                    TableName = table.Column<string>(type: "TEXT", nullable: true),
                    Updated = table.Column<DateTime>(type: "TEXT", nullable: false),
                    UserDefined = table.Column<string>(type: "TEXT", nullable: true),
                    Version = table.Column<string>(type: "TEXT", nullable: true),
                    Virtual = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Tables", x => x.UId);
                    // Cascade: deleting a database deletes its tables, and
                    // FK_Fields_Tables_TableUId then deletes those tables' fields. Deleting the
                    // Databases row with UId 7 removes each Tables row with DatabaseUId 7, then
                    // each Fields row whose TableUId is one of those tables' UIds.
                    table.ForeignKey(
                        name: "FK_Tables_Databases_DatabaseUId",
                        column: x => x.DatabaseUId,
                        principalTable: "Databases",
                        principalColumn: "UId",
                        onDelete: ReferentialAction.Cascade);
                    // FieldUId is nullable and does not cascade: a table row may point at one
                    // field, and that field cannot be deleted while the pointer remains and
                    // foreign keys are enforced. Together with Fields.TableUId this forms the
                    // cycle that both Up and Down have to work around.
                    table.ForeignKey(
                        name: "FK_Tables_Fields_FieldUId",
                        column: x => x.FieldUId,
                        principalTable: "Fields",
                        principalColumn: "UId");
                    // ProjectId is nullable and NO ACTION here; tables leave with a project only
                    // through the cascade on DatabaseUId.
                    table.ForeignKey(
                        name: "FK_Tables_Projects_ProjectId",
                        column: x => x.ProjectId,
                        principalTable: "Projects",
                        principalColumn: "Id");
                    // This self-reference lets a table row point at another Tables row through
                    // OriginalTableUId; a row still referenced this way cannot be deleted while
                    // foreign keys are enforced.
                    table.ForeignKey(
                        name: "FK_Tables_Tables_OriginalTableUId",
                        column: x => x.OriginalTableUId,
                        principalTable: "Tables",
                        principalColumn: "UId");
                });

            // One non-unique index is created per foreign-key column once every table exists. None
            // of them is unique, and the Guid ID columns get no index at all, so duplicate values
            // are accepted in all of these columns.
            migrationBuilder.CreateIndex(
                name: "IX_ConnectionSetting_ProjectInstanceId",
                table: "ConnectionSetting",
                column: "ProjectInstanceId");

            migrationBuilder.CreateIndex(
                name: "IX_CustomSettings_ProjectId",
                table: "CustomSettings",
                column: "ProjectId");

            // This index serves lookups of databases that share another database's connection
            // through the self-referencing key.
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

            // IX_DataGroups_TableUId and IX_Fields_TableUId are built before the foreign keys on
            // those columns are added; an index depends only on the column, so it can exist before
            // its key.
            migrationBuilder.CreateIndex(
                name: "IX_DataGroups_TableUId",
                table: "DataGroups",
                column: "TableUId");

            migrationBuilder.CreateIndex(
                name: "IX_Fields_ProjectId",
                table: "Fields",
                column: "ProjectId");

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

            // The four Tables indexes cover each of its foreign keys, so checks and cascades from
            // Databases, Fields, Projects and the self-reference can find matching Tables rows
            // without a full scan.
            migrationBuilder.CreateIndex(
                name: "IX_Tables_DatabaseUId",
                table: "Tables",
                column: "DatabaseUId");

            migrationBuilder.CreateIndex(
                name: "IX_Tables_FieldUId",
                table: "Tables",
                column: "FieldUId");

            migrationBuilder.CreateIndex(
                name: "IX_Tables_OriginalTableUId",
                table: "Tables",
                column: "OriginalTableUId");

            migrationBuilder.CreateIndex(
                name: "IX_Tables_ProjectId",
                table: "Tables",
                column: "ProjectId");

            migrationBuilder.CreateIndex(
                name: "IX_UserResources_ProjectId",
                table: "UserResources",
                column: "ProjectId");

            // Added only now that Tables exists, this closes the DataGroups side of the cycle. It
            // has no onDelete, so a table that data groups still point at cannot be deleted while
            // foreign keys are enforced.
            migrationBuilder.AddForeignKey(
                name: "FK_DataGroups_Tables_TableUId",
                table: "DataGroups",
                column: "TableUId",
                principalTable: "Tables",
                principalColumn: "UId");

            // This cascading key is the last link of the Projects, Databases, Tables, Fields
            // delete chain: deleting a table also deletes every field whose TableUId equals its
            // UId.
            migrationBuilder.AddForeignKey(
                name: "FK_Fields_Tables_TableUId",
                table: "Fields",
                column: "TableUId",
                principalTable: "Tables",
                principalColumn: "UId",
                onDelete: ReferentialAction.Cascade);
        }

        /// <summary>
        /// Undoes Up by removing the four foreign keys that stand in the way of the drop order,
        /// then dropping each table before any table it still references; indexes go with their
        /// tables.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The three keys from Databases, Fields and Tables to Projects are removed so that
            // Projects can be dropped before those three tables.
            migrationBuilder.DropForeignKey(
                name: "FK_Databases_Projects_ProjectId",
                table: "Databases");

            migrationBuilder.DropForeignKey(
                name: "FK_Fields_Projects_ProjectId",
                table: "Fields");

            migrationBuilder.DropForeignKey(
                name: "FK_Tables_Projects_ProjectId",
                table: "Tables");

            // Removing Fields to Tables breaks the cycle with Tables.FieldUId, letting Tables be
            // dropped before Fields while no Fields key refers to it any more.
            migrationBuilder.DropForeignKey(
                name: "FK_Fields_Tables_TableUId",
                table: "Fields");

            // No index is dropped separately: SQLite removes a table's indexes when the table
            // itself is dropped.
            migrationBuilder.DropTable(
                name: "ConnectionSetting");

            migrationBuilder.DropTable(
                name: "CustomSettings");

            migrationBuilder.DropTable(
                name: "DataGroups");

            // JoinExpression is dropped before Joins, which its JoinUId still references.
            migrationBuilder.DropTable(
                name: "JoinExpression");

            migrationBuilder.DropTable(
                name: "JoinTrees");

            migrationBuilder.DropTable(
                name: "MetaDataRoles");

            // Parameters is dropped before StoredProcedures and Projects, both of which its keys
            // still reference.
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

            // Projects can be dropped here because every table still referencing it is gone and
            // the keys from Databases, Fields and Tables were removed at the start of Down.
            migrationBuilder.DropTable(
                name: "Projects");

            // Tables is dropped before Databases and Fields because its own keys still reference
            // both of them.
            migrationBuilder.DropTable(
                name: "Tables");

            migrationBuilder.DropTable(
                name: "Databases");

            // Fields is dropped last; its keys to Projects and Tables were removed at the start of
            // Down, and nothing refers to it any more.
            migrationBuilder.DropTable(
                name: "Fields");
        }
    }
}
