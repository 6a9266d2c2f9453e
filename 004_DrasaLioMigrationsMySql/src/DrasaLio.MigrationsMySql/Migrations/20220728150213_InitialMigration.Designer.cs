using System;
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
        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder
                .HasAnnotation("ProductVersion", "6.0.3")
                .HasAnnotation("Relational:MaxIdentifierLength", 64);

            MySqlModelBuilderExtensions.AutoIncrementColumns(modelBuilder);

            modelBuilder.Entity("DrasaLio.ConfigurationManager.ConnectionSetting", b =>
                {
                    b.Property<Guid>("ID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)");

                    b.Property<string>("ConnectionString")
                        .HasColumnType("longtext");

                    b.Property<bool>("Encrypt")
                        .HasColumnType("tinyint(1)");

                    b.Property<string>("Name")
                        .HasColumnType("longtext");

                    b.Property<int?>("ProjectInstanceId")
                        .HasColumnType("int");

                    b.Property<string>("ProviderName")
                        .HasColumnType("longtext");

                    b.HasKey("ID");

                    b.HasIndex("ProjectInstanceId");

                    b.ToTable("ConnectionSetting", (string)null);
                });

            modelBuilder.Entity("DrasaLio.ConfigurationManager.CustomProjectSetting", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    MySqlPropertyBuilderExtensions.UseMySqlIdentityColumn(b.Property<int>("Id"));

                    b.Property<string>("Caption")
                        .HasColumnType("longtext");

                    b.Property<string>("DefaultValue")
                        .HasColumnType("longtext");

                    b.Property<string>("Name")
                        .HasColumnType("longtext");

                    b.Property<int>("ProjectId")
                        .HasColumnType("int");

                    b.Property<string>("Type")
                        .HasColumnType("longtext");

                    b.HasKey("Id");

                    b.HasIndex("ProjectId");

                    b.ToTable("CustomSettings", (string)null);
                });

            modelBuilder.Entity("DrasaLio.ConfigurationManager.ResourceSettings", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    MySqlPropertyBuilderExtensions.UseMySqlIdentityColumn(b.Property<int>("Id"));

                    b.Property<string>("LocaleMainCulture")
                        .HasColumnType("longtext");

                    b.Property<int?>("ProjectInstanceId")
                        .HasColumnType("int");

                    b.Property<string>("ResourceMainCulture")
                        .HasColumnType("longtext");

                    b.Property<string>("ResourcePath")
                        .HasColumnType("longtext");

                    b.Property<string>("ResourcePrefix")
                        .HasColumnType("longtext");

                    b.HasKey("Id");

                    b.HasIndex("ProjectInstanceId");

                    b.ToTable("ResourceSettings", (string)null);
                });

            modelBuilder.Entity("DrasaLio.ConfigurationManager.UserResource", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    MySqlPropertyBuilderExtensions.UseMySqlIdentityColumn(b.Property<int>("Id"));

                    b.Property<string>("Name")
                        .HasColumnType("longtext");

                    b.Property<int>("ProjectId")
                        .HasColumnType("int");

                    b.Property<int>("Rights")
                        .HasColumnType("int");

                    b.HasKey("Id");

                    b.HasIndex("ProjectId");

                    b.ToTable("UserResources", (string)null);
                });

            modelBuilder.Entity("DrasaLio.DataDictionary.DataGroup", b =>
                {
                    b.Property<int>("UId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    MySqlPropertyBuilderExtensions.UseMySqlIdentityColumn(b.Property<int>("UId"));

                    b.Property<bool>("Changed")
                        .HasColumnType("tinyint(1)");

                    b.Property<Guid>("DefaultAppView")
                        .HasColumnType("char(36)");

                    b.Property<Guid>("DefaultTable")
                        .HasColumnType("char(36)");

                    b.Property<Guid>("ID")
                        .HasColumnType("char(36)");

                    b.Property<bool>("Loading")
                        .HasColumnType("tinyint(1)");

                    b.Property<string>("Name")
                        .HasColumnType("longtext");

                    b.Property<int?>("ProjectId")
                        .HasColumnType("int");

                    b.Property<int?>("TableUId")
                        .HasColumnType("int");

                    b.Property<DateTime>("Updated")
                        .HasColumnType("datetime(6)");

                    b.Property<string>("UserDefined")
                        .HasColumnType("longtext");

                    b.Property<string>("Version")
                        .HasColumnType("longtext");

                    b.HasKey("UId");

                    b.HasIndex("ProjectId");

                    b.HasIndex("TableUId");

                    b.ToTable("DataGroups", (string)null);
                });

            modelBuilder.Entity("DrasaLio.DataDictionary.Database", b =>
                {
                    b.Property<int>("UId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    MySqlPropertyBuilderExtensions.UseMySqlIdentityColumn(b.Property<int>("UId"));

                    b.Property<bool>("Active")
                        .HasColumnType("tinyint(1)");

                    b.Property<string>("BeginDelimiter")
                        .HasColumnType("longtext");

                    b.Property<bool>("Changed")
                        .HasColumnType("tinyint(1)");

                    b.Property<string>("ConnectionString")
                        .HasColumnType("longtext");

                    b.Property<int>("ConnectionType")
                        .HasColumnType("int");

                    b.Property<string>("EndDelimiter")
                        .HasColumnType("longtext");

                    b.Property<Guid>("ID")
                        .HasColumnType("char(36)");

                    b.Property<bool>("Loading")
                        .HasColumnType("tinyint(1)");

                    b.Property<string>("Name")
                        .HasColumnType("longtext");

                    b.Property<int>("Order")
                        .HasColumnType("int");

                    b.Property<int?>("ProjectId")
                        .HasColumnType("int");

                    b.Property<DateTime>("Updated")
                        .HasColumnType("datetime(6)");

                    b.Property<string>("UserDefined")
                        .HasColumnType("longtext");

                    b.Property<string>("Version")
                        .HasColumnType("longtext");

                    b.HasKey("UId");

                    b.HasIndex("ProjectId");

                    b.ToTable("Databases", (string)null);
                });

            modelBuilder.Entity("DrasaLio.DataDictionary.Field", b =>
                {
                    b.Property<int>("UId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    MySqlPropertyBuilderExtensions.UseMySqlIdentityColumn(b.Property<int>("UId"));

                    b.Property<bool>("AllowValues")
                        .HasColumnType("tinyint(1)");

                    b.Property<string>("AppearsInTableIDs")
                        .HasColumnType("longtext");

                    b.Property<string>("Caption")
                        .HasColumnType("longtext");

                    b.Property<bool>("Changed")
                        .HasColumnType("tinyint(1)");

                    b.Property<string>("Comments")
                        .HasColumnType("longtext");

                    b.Property<int>("ContentType")
                        .HasColumnType("int");

                    b.Property<int>("DefaultSummaryType")
                        .HasColumnType("int");

                    b.Property<string>("Discriminator")
                        .IsRequired()
                        .HasColumnType("longtext");

                    b.Property<bool>("Favorite")
                        .HasColumnType("tinyint(1)");

                    b.Property<string>("FieldName")
                        .HasColumnType("longtext");

                    b.Property<string>("FieldRefs")
                        .HasColumnType("longtext");

                    b.Property<int?>("FieldUId")
                        .HasColumnType("int");

                    b.Property<bool>("Filterable")
                        .HasColumnType("tinyint(1)");

                    b.Property<string>("Format")
                        .HasColumnType("longtext");

                    b.Property<string>("Heading")
                        .HasColumnType("longtext");

                    b.Property<Guid>("ID")
                        .HasColumnType("char(36)");

                    b.Property<bool>("Loading")
                        .HasColumnType("tinyint(1)");

                    b.Property<string>("Name")
                        .HasColumnType("longtext");

                    b.Property<int>("Order")
                        .HasColumnType("int");

                    b.Property<string>("PluginData")
                        .HasColumnType("longtext");

                    b.Property<int?>("ProjectId")
                        .HasColumnType("int");

                    b.Property<bool>("Reportable")
                        .HasColumnType("tinyint(1)");

                    b.Property<bool>("Sortable")
                        .HasColumnType("tinyint(1)");

                    b.Property<int>("TableUId")
                        .HasColumnType("int");

                    b.Property<Guid?>("TenantID")
                        .HasColumnType("char(36)");

                    b.Property<DateTime>("Updated")
                        .HasColumnType("datetime(6)");

                    b.Property<string>("UserDefined")
                        .HasColumnType("longtext");

                    b.Property<string>("ValueConverter")
                        .HasColumnType("longtext");

                    b.Property<string>("ValuesMethod")
                        .HasColumnType("longtext");

                    b.Property<string>("Version")
                        .HasColumnType("longtext");

                    b.Property<string>("_dataType")
                        .HasColumnType("longtext");

                    b.Property<string>("_outputDataType")
                        .HasColumnType("longtext");

                    b.HasKey("UId");

                    b.HasIndex("FieldUId");

                    b.HasIndex("ProjectId");

                    b.HasIndex("TableUId");

                    b.ToTable("Fields", (string)null);

                    b.HasDiscriminator().HasValue("Field");
                });

            modelBuilder.Entity("DrasaLio.DataDictionary.Join", b =>
                {
                    b.Property<int>("UId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    MySqlPropertyBuilderExtensions.UseMySqlIdentityColumn(b.Property<int>("UId"));

                    b.Property<bool>("Changed")
                        .HasColumnType("tinyint(1)");

                    b.Property<string>("ChildFields")
                        .HasColumnType("longtext");

                    b.Property<Guid>("ChildTableID")
                        .HasColumnType("char(36)");

                    b.Property<string>("ComplexExpression")
                        .HasColumnType("longtext");

                    b.Property<int>("HowToFilterUnfavoredTable")
                        .HasColumnType("int");

                    b.Property<Guid>("ID")
                        .HasColumnType("char(36)");

                    b.Property<int>("JoinType")
                        .HasColumnType("int");

                    b.Property<bool>("Loading")
                        .HasColumnType("tinyint(1)");

                    b.Property<string>("Name")
                        .HasColumnType("longtext");

                    b.Property<string>("ParentFields")
                        .HasColumnType("longtext");

                    b.Property<Guid>("ParentTableID")
                        .HasColumnType("char(36)");

                    b.Property<int?>("ProjectId")
                        .HasColumnType("int");

                    b.Property<DateTime>("Updated")
                        .HasColumnType("datetime(6)");

                    b.Property<string>("UserDefined")
                        .HasColumnType("longtext");

                    b.Property<string>("Version")
                        .HasColumnType("longtext");

                    b.Property<int>("Weight")
                        .HasColumnType("int");

                    b.HasKey("UId");

                    b.HasIndex("ProjectId");

                    b.ToTable("Joins", (string)null);
                });

            modelBuilder.Entity("DrasaLio.DataDictionary.JoinExpression", b =>
                {
                    b.Property<int>("UId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    MySqlPropertyBuilderExtensions.UseMySqlIdentityColumn(b.Property<int>("UId"));

                    b.Property<string>("ChildFieldID")
                        .HasColumnType("longtext");

                    b.Property<int?>("JoinUId")
                        .HasColumnType("int");

                    b.Property<string>("ParentFieldID")
                        .HasColumnType("longtext");

                    b.HasKey("UId");

                    b.HasIndex("JoinUId");

                    b.ToTable("JoinExpression", (string)null);
                });

            modelBuilder.Entity("DrasaLio.DataDictionary.JoinTree", b =>
                {
                    b.Property<int>("UId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    MySqlPropertyBuilderExtensions.UseMySqlIdentityColumn(b.Property<int>("UId"));

                    b.Property<bool>("Changed")
                        .HasColumnType("tinyint(1)");

                    b.Property<Guid>("ID")
                        .HasColumnType("char(36)");

                    b.Property<bool>("Loading")
                        .HasColumnType("tinyint(1)");

                    b.Property<string>("Name")
                        .HasColumnType("longtext");

                    b.Property<int?>("ProjectId")
                        .HasColumnType("int");

                    b.Property<DateTime>("Updated")
                        .HasColumnType("datetime(6)");

                    b.Property<string>("UserDefined")
                        .HasColumnType("longtext");

                    b.Property<string>("Version")
                        .HasColumnType("longtext");

                    b.Property<string>("_joinIDs")
                        .HasColumnType("longtext");

                    b.Property<string>("_tableIDs")
                        .HasColumnType("longtext");

                    b.HasKey("UId");

                    b.HasIndex("ProjectId");

                    b.ToTable("JoinTrees", (string)null);
                });

            modelBuilder.Entity("DrasaLio.DataDictionary.MetaDataRole", b =>
                {
                    b.Property<int>("UId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    MySqlPropertyBuilderExtensions.UseMySqlIdentityColumn(b.Property<int>("UId"));

                    b.Property<bool>("Changed")
                        .HasColumnType("tinyint(1)");

                    b.Property<int?>("FieldUId")
                        .HasColumnType("int");

                    b.Property<Guid>("ID")
                        .HasColumnType("char(36)");

                    b.Property<bool>("Internal")
                        .HasColumnType("tinyint(1)");

                    b.Property<bool>("Loading")
                        .HasColumnType("tinyint(1)");

                    b.Property<string>("Name")
                        .HasColumnType("longtext");

                    b.Property<int?>("ProjectId")
                        .HasColumnType("int");

                    b.Property<DateTime>("Updated")
                        .HasColumnType("datetime(6)");

                    b.Property<string>("UserDefined")
                        .HasColumnType("longtext");

                    b.Property<string>("Version")
                        .HasColumnType("longtext");

                    b.HasKey("UId");

                    b.HasIndex("FieldUId");

                    b.HasIndex("ProjectId");

                    b.ToTable("MetaDataRoles", (string)null);
                });

            modelBuilder.Entity("DrasaLio.DataDictionary.Parameter", b =>
                {
                    b.Property<int>("UId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    MySqlPropertyBuilderExtensions.UseMySqlIdentityColumn(b.Property<int>("UId"));

                    b.Property<string>("Caption")
                        .HasColumnType("longtext");

                    b.Property<int>("Direction")
                        .HasColumnType("int");

                    b.Property<Guid>("ID")
                        .HasColumnType("char(36)");

                    b.Property<bool>("MultiValue")
                        .HasColumnType("tinyint(1)");

                    b.Property<string>("Name")
                        .HasColumnType("longtext");

                    b.Property<int?>("ProjectId")
                        .HasColumnType("int");

                    b.Property<string>("SerializedType")
                        .HasColumnType("longtext");

                    b.Property<int?>("StoredProcedureUId")
                        .HasColumnType("int");

                    b.HasKey("UId");

                    b.HasIndex("ProjectId");

                    b.HasIndex("StoredProcedureUId");

                    b.ToTable("Parameters", (string)null);
                });

            modelBuilder.Entity("DrasaLio.DataDictionary.StoredProcedure", b =>
                {
                    b.Property<int>("UId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    MySqlPropertyBuilderExtensions.UseMySqlIdentityColumn(b.Property<int>("UId"));

                    b.Property<bool>("Changed")
                        .HasColumnType("tinyint(1)");

                    b.Property<Guid>("ID")
                        .HasColumnType("char(36)");

                    b.Property<bool>("Loading")
                        .HasColumnType("tinyint(1)");

                    b.Property<string>("Name")
                        .HasColumnType("longtext");

                    b.Property<int?>("ProjectId")
                        .HasColumnType("int");

                    b.Property<DateTime>("Updated")
                        .HasColumnType("datetime(6)");

                    b.Property<string>("UserDefined")
                        .HasColumnType("longtext");

                    b.Property<string>("Version")
                        .HasColumnType("longtext");

                    b.HasKey("UId");

                    b.HasIndex("ProjectId");

                    b.ToTable("StoredProcedures", (string)null);
                });

            modelBuilder.Entity("DrasaLio.DataDictionary.Table", b =>
                {
                    b.Property<int>("UId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    MySqlPropertyBuilderExtensions.UseMySqlIdentityColumn(b.Property<int>("UId"));

                    b.Property<string>("Caption")
                        .HasColumnType("longtext");

                    b.Property<bool>("Changed")
                        .HasColumnType("tinyint(1)");

                    b.Property<string>("DataGroupIDs")
                        .HasColumnType("longtext");

                    b.Property<int>("DatabaseUId")
                        .HasColumnType("int");

                    b.Property<bool>("Favorite")
                        .HasColumnType("tinyint(1)");

                    b.Property<int?>("FieldUId")
                        .HasColumnType("int");

                    b.Property<Guid>("ID")
                        .HasColumnType("char(36)");

                    b.Property<bool>("Loading")
                        .HasColumnType("tinyint(1)");

                    b.Property<string>("MetaDataRoles")
                        .HasColumnType("longtext");

                    b.Property<string>("Name")
                        .HasColumnType("longtext");

                    b.Property<bool>("NoRefresh")
                        .HasColumnType("tinyint(1)");

                    b.Property<int?>("OriginalTableUId")
                        .HasColumnType("int");

                    b.Property<string>("Plugin")
                        .HasColumnType("longtext");

                    b.Property<string>("PluginData")
                        .HasColumnType("longtext");

                    b.Property<int?>("ProjectId")
                        .HasColumnType("int");

                    b.Property<bool>("Reportable")
                        .HasColumnType("tinyint(1)");

                    b.Property<string>("Schema")
                        .HasColumnType("longtext");

                    b.Property<string>("SubtableFilter")
                        .HasColumnType("longtext");

                    b.Property<string>("TableName")
                        .HasColumnType("longtext");

                    b.Property<DateTime>("Updated")
                        .HasColumnType("datetime(6)");

                    b.Property<string>("UserDefined")
                        .HasColumnType("longtext");

                    b.Property<string>("Version")
                        .HasColumnType("longtext");

                    b.Property<bool>("Virtual")
                        .HasColumnType("tinyint(1)");

                    b.HasKey("UId");

                    b.HasIndex("DatabaseUId");

                    b.HasIndex("FieldUId");

                    b.HasIndex("OriginalTableUId");

                    b.HasIndex("ProjectId");

                    b.ToTable("Tables", (string)null);
                });

            modelBuilder.Entity("DrasaLio.EFModels.ProjectInstance", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    MySqlPropertyBuilderExtensions.UseMySqlIdentityColumn(b.Property<int>("Id"));

                    b.Property<string>("ADFSMetadataAddress")
                        .HasColumnType("longtext");

                    b.Property<string>("ADFSRealm")
                        .HasColumnType("longtext");

                    b.Property<bool>("AllowAccessToReportsWhenNoAccessToFields")
                        .HasColumnType("tinyint(1)");

                    b.Property<bool>("AllowMultipleDataSources")
                        .HasColumnType("tinyint(1)");

                    b.Property<bool>("AllowPasswordResets")
                        .HasColumnType("tinyint(1)");

                    b.Property<bool>("AlwaysAddDelimitersToNames")
                        .HasColumnType("tinyint(1)");

                    b.Property<string>("ApplicationIcon")
                        .HasColumnType("longtext");

                    b.Property<string>("ApplicationName")
                        .HasColumnType("longtext");

                    b.Property<bool>("AutomaticValuesQuery")
                        .HasColumnType("tinyint(1)");

                    b.Property<string>("CompanyName")
                        .HasColumnType("longtext");

                    b.Property<string>("CompanyURL")
                        .HasColumnType("longtext");

                    b.Property<string>("CustomerPortalURL")
                        .HasColumnType("longtext");

                    b.Property<string>("DefaultApplicationView")
                        .HasColumnType("longtext");

                    b.Property<bool>("DefaultAutoAddDistinct")
                        .HasColumnType("tinyint(1)");

                    b.Property<string>("DefaultConnectionString")
                        .HasColumnType("longtext");

                    b.Property<string>("DefaultDataGroup")
                        .HasColumnType("longtext");

                    b.Property<int>("DefaultHowToFilterUnfavoredTable")
                        .HasColumnType("int");

                    b.Property<string>("DefaultLanguage")
                        .HasColumnType("longtext");

                    b.Property<string>("DefaultProvider")
                        .HasColumnType("longtext");

                    b.Property<string>("DefaultTable")
                        .HasColumnType("longtext");

                    b.Property<string>("DemoEmailFromAddress")
                        .HasColumnType("longtext");

                    b.Property<string>("DemoEmailFromName")
                        .HasColumnType("longtext");

                    b.Property<string>("DemoEmailPassword")
                        .HasColumnType("longtext");

                    b.Property<int>("DemoEmailSMTPPort")
                        .HasColumnType("int");

                    b.Property<string>("DemoEmailSMTPServer")
                        .HasColumnType("longtext");

                    b.Property<bool>("DemoEmailUseSSL")
                        .HasColumnType("tinyint(1)");

                    b.Property<string>("DemoEmailUserName")
                        .HasColumnType("longtext");

                    b.Property<int>("DemoVersionDays")
                        .HasColumnType("int");

                    b.Property<bool>("DisableSlideToggles")
                        .HasColumnType("tinyint(1)");

                    b.Property<bool>("DisplayAllDataGroup")
                        .HasColumnType("tinyint(1)");

                    b.Property<bool>("DisplaySourceDatabaseField")
                        .HasColumnType("tinyint(1)");

                    b.Property<bool>("EnableFavorites")
                        .HasColumnType("tinyint(1)");

                    b.Property<bool>("EncryptConnectionStrings")
                        .HasColumnType("tinyint(1)");

                    b.Property<string>("EndUserHelpURL")
                        .HasColumnType("longtext");

                    b.Property<string>("FacebookAppID")
                        .HasColumnType("longtext");

                    b.Property<string>("FacebookAppSecret")
                        .HasColumnType("longtext");

                    b.Property<string>("FacebookID")
                        .HasColumnType("longtext");

                    b.Property<string>("GoogleClientID")
                        .HasColumnType("longtext");

                    b.Property<string>("GoogleClientSecret")
                        .HasColumnType("longtext");

                    b.Property<bool>("ImpersonateSchedulerUser")
                        .HasColumnType("tinyint(1)");

                    b.Property<bool>("IncludeJoinsInWhereClause")
                        .HasColumnType("tinyint(1)");

                    b.Property<string>("KnowledgebaseURL")
                        .HasColumnType("longtext");

                    b.Property<string>("LogOffRedirect")
                        .HasColumnType("longtext");

                    b.Property<string>("LogoImage")
                        .HasColumnType("longtext");

                    b.Property<bool>("MaintenanceReminder")
                        .HasColumnType("tinyint(1)");

                    b.Property<string>("MessagingPort")
                        .HasColumnType("longtext");

                    b.Property<string>("NewsFeedURL")
                        .HasColumnType("longtext");

                    b.Property<string>("OnlineUpdatesFile")
                        .HasColumnType("longtext");

                    b.Property<string>("OnlineUpdatesPassword")
                        .HasColumnType("longtext");

                    b.Property<string>("OnlineUpdatesURL")
                        .HasColumnType("longtext");

                    b.Property<string>("OnlineUpdatesUsername")
                        .HasColumnType("longtext");

                    b.Property<string>("OpenIdAuthority")
                        .HasColumnType("longtext");

                    b.Property<string>("OpenIdClientId")
                        .HasColumnType("longtext");

                    b.Property<string>("OpenIdClientSecret")
                        .HasColumnType("longtext");

                    b.Property<Guid>("ProjectID")
                        .HasColumnType("char(36)");

                    b.Property<bool>("QueryPerformsJoins")
                        .HasColumnType("tinyint(1)");

                    b.Property<string>("SalesEmail")
                        .HasColumnType("longtext");

                    b.Property<string>("SalesPhone")
                        .HasColumnType("longtext");

                    b.Property<bool>("SendTicketsToSupportEmail")
                        .HasColumnType("tinyint(1)");

                    b.Property<string>("ShortApplicationName")
                        .HasColumnType("longtext");

                    b.Property<bool>("SkipSchemaRetrieval")
                        .HasColumnType("tinyint(1)");

                    b.Property<string>("SupportContactInfo")
                        .HasColumnType("longtext");

                    b.Property<string>("SupportEmail")
                        .HasColumnType("longtext");

                    b.Property<bool>("SupportMultiLanguages")
                        .HasColumnType("tinyint(1)");

                    b.Property<bool>("SupportOnlineUpdates")
                        .HasColumnType("tinyint(1)");

                    b.Property<bool>("SupportTenants")
                        .HasColumnType("tinyint(1)");

                    b.Property<string>("SupportURL")
                        .HasColumnType("longtext");

                    b.Property<string>("TenantIDField")
                        .HasColumnType("longtext");

                    b.Property<string>("TenantIDFieldType")
                        .HasColumnType("longtext");

                    b.Property<int>("Timeout")
                        .HasColumnType("int");

                    b.Property<string>("TwitterConsumerKey")
                        .HasColumnType("longtext");

                    b.Property<string>("TwitterConsumerSecret")
                        .HasColumnType("longtext");

                    b.Property<string>("TwitterID")
                        .HasColumnType("longtext");

                    b.Property<bool>("UseApplicationViewsByDefault")
                        .HasColumnType("tinyint(1)");

                    b.Property<bool>("UseRtrimCollationForInMemoryJoins")
                        .HasColumnType("tinyint(1)");

                    b.Property<bool>("UseWithNoLock")
                        .HasColumnType("tinyint(1)");

                    b.Property<bool>("UsersCanRegister")
                        .HasColumnType("tinyint(1)");

                    b.HasKey("Id");

                    b.ToTable("Projects", (string)null);
                });

            modelBuilder.Entity("DrasaLio.DataDictionary.CalculatedField", b =>
                {
                    b.HasBaseType("DrasaLio.DataDictionary.Field");

                    b.Property<string>("Expression")
                        .HasColumnType("longtext");

                    b.Property<int>("ExpressionType")
                        .HasColumnType("int");

                    b.Property<bool>("UserDefinedFormula")
                        .HasColumnType("tinyint(1)");

                    b.HasDiscriminator().HasValue("CalculatedField");
                });

            modelBuilder.Entity("DrasaLio.ConfigurationManager.ConnectionSetting", b =>
                {
                    b.HasOne("DrasaLio.EFModels.ProjectInstance", null)
                        .WithMany("_metaDataConnectionSettings")
                        .HasForeignKey("ProjectInstanceId");
                });

            modelBuilder.Entity("DrasaLio.ConfigurationManager.CustomProjectSetting", b =>
                {
                    b.HasOne("DrasaLio.EFModels.ProjectInstance", "Project")
                        .WithMany("_customUserSettings")
                        .HasForeignKey("ProjectId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Project");
                });

            modelBuilder.Entity("DrasaLio.ConfigurationManager.ResourceSettings", b =>
                {
                    b.HasOne("DrasaLio.EFModels.ProjectInstance", null)
                        .WithMany("_projectResourceFiles")
                        .HasForeignKey("ProjectInstanceId");
                });

            modelBuilder.Entity("DrasaLio.ConfigurationManager.UserResource", b =>
                {
                    b.HasOne("DrasaLio.EFModels.ProjectInstance", "Project")
                        .WithMany("_userResources")
                        .HasForeignKey("ProjectId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Project");
                });

            modelBuilder.Entity("DrasaLio.DataDictionary.DataGroup", b =>
                {
                    b.HasOne("DrasaLio.EFModels.ProjectInstance", "Project")
                        .WithMany()
                        .HasForeignKey("ProjectId")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("DrasaLio.DataDictionary.Table", null)
                        .WithMany("DataGroups")
                        .HasForeignKey("TableUId");

                    b.Navigation("Project");
                });

            modelBuilder.Entity("DrasaLio.DataDictionary.Database", b =>
                {
                    b.HasOne("DrasaLio.EFModels.ProjectInstance", "Project")
                        .WithMany()
                        .HasForeignKey("ProjectId")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.Navigation("Project");
                });

            modelBuilder.Entity("DrasaLio.DataDictionary.Field", b =>
                {
                    b.HasOne("DrasaLio.DataDictionary.Field", null)
                        .WithMany("FieldList")
                        .HasForeignKey("FieldUId");

                    b.HasOne("DrasaLio.EFModels.ProjectInstance", "Project")
                        .WithMany()
                        .HasForeignKey("ProjectId");

                    b.HasOne("DrasaLio.DataDictionary.Table", "Table")
                        .WithMany()
                        .HasForeignKey("TableUId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Project");

                    b.Navigation("Table");
                });

            modelBuilder.Entity("DrasaLio.DataDictionary.Join", b =>
                {
                    b.HasOne("DrasaLio.EFModels.ProjectInstance", "Project")
                        .WithMany()
                        .HasForeignKey("ProjectId")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.Navigation("Project");
                });

            modelBuilder.Entity("DrasaLio.DataDictionary.JoinExpression", b =>
                {
                    b.HasOne("DrasaLio.DataDictionary.Join", "Join")
                        .WithMany("Expressions")
                        .HasForeignKey("JoinUId")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.Navigation("Join");
                });

            modelBuilder.Entity("DrasaLio.DataDictionary.JoinTree", b =>
                {
                    b.HasOne("DrasaLio.EFModels.ProjectInstance", "Project")
                        .WithMany()
                        .HasForeignKey("ProjectId")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.Navigation("Project");
                });

            modelBuilder.Entity("DrasaLio.DataDictionary.MetaDataRole", b =>
                {
                    b.HasOne("DrasaLio.DataDictionary.Field", null)
                        .WithMany("MetaDataRoles")
                        .HasForeignKey("FieldUId");

                    b.HasOne("DrasaLio.EFModels.ProjectInstance", "Project")
                        .WithMany()
                        .HasForeignKey("ProjectId")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.Navigation("Project");
                });

            modelBuilder.Entity("DrasaLio.DataDictionary.Parameter", b =>
                {
                    b.HasOne("DrasaLio.EFModels.ProjectInstance", "Project")
                        .WithMany()
                        .HasForeignKey("ProjectId");

                    b.HasOne("DrasaLio.DataDictionary.StoredProcedure", null)
                        .WithMany("Parameters")
                        .HasForeignKey("StoredProcedureUId");

                    b.Navigation("Project");
                });

            modelBuilder.Entity("DrasaLio.DataDictionary.StoredProcedure", b =>
                {
                    b.HasOne("DrasaLio.EFModels.ProjectInstance", "Project")
                        .WithMany()
                        .HasForeignKey("ProjectId")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.Navigation("Project");
                });

            modelBuilder.Entity("DrasaLio.DataDictionary.Table", b =>
                {
                    b.HasOne("DrasaLio.DataDictionary.Database", "Database")
                        .WithMany()
                        .HasForeignKey("DatabaseUId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("DrasaLio.DataDictionary.Field", null)
                        .WithMany("AppearsInTables")
                        .HasForeignKey("FieldUId");

                    b.HasOne("DrasaLio.DataDictionary.Table", "OriginalTable")
                        .WithMany()
                        .HasForeignKey("OriginalTableUId");

                    b.HasOne("DrasaLio.EFModels.ProjectInstance", "Project")
                        .WithMany()
                        .HasForeignKey("ProjectId");

                    b.Navigation("Database");

                    b.Navigation("OriginalTable");

                    b.Navigation("Project");
                });

            modelBuilder.Entity("DrasaLio.DataDictionary.Field", b =>
                {
                    b.Navigation("AppearsInTables");

                    b.Navigation("FieldList");

                    b.Navigation("MetaDataRoles");
                });

            modelBuilder.Entity("DrasaLio.DataDictionary.Join", b =>
                {
                    b.Navigation("Expressions");
                });

            modelBuilder.Entity("DrasaLio.DataDictionary.StoredProcedure", b =>
                {
                    b.Navigation("Parameters");
                });

            modelBuilder.Entity("DrasaLio.DataDictionary.Table", b =>
                {
                    b.Navigation("DataGroups");
                });

            modelBuilder.Entity("DrasaLio.EFModels.ProjectInstance", b =>
                {
                    b.Navigation("_customUserSettings");

                    b.Navigation("_metaDataConnectionSettings");

                    b.Navigation("_projectResourceFiles");

                    b.Navigation("_userResources");
                });
#pragma warning restore 612, 618
        }
    }
}
