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
        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder
                .HasAnnotation("ProductVersion", "8.0.5")
                .HasAnnotation("Relational:MaxIdentifierLength", 128);

            SqlServerModelBuilderExtensions.UseIdentityColumns(modelBuilder);

            modelBuilder.Entity("DrasaLio.ConfigurationManager.ConnectionSetting", b =>
                {
                    b.Property<Guid>("ID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uniqueidentifier");

                    b.Property<string>("ConnectionString")
                        .HasColumnType("nvarchar(max)");

                    b.Property<bool>("Encrypt")
                        .HasColumnType("bit");

                    b.Property<string>("Name")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int?>("ProjectInstanceId")
                        .HasColumnType("int");

                    b.Property<string>("ProviderName")
                        .HasColumnType("nvarchar(max)");

                    b.HasKey("ID");

                    b.HasIndex("ProjectInstanceId");

                    b.ToTable("ConnectionSetting", (string)null);
                });

            modelBuilder.Entity("DrasaLio.ConfigurationManager.CustomProjectSetting", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                    b.Property<string>("Caption")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("DefaultValue")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("Name")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("ProjectId")
                        .HasColumnType("int");

                    b.Property<string>("Type")
                        .HasColumnType("nvarchar(max)");

                    b.HasKey("Id");

                    b.HasIndex("ProjectId");

                    b.ToTable("CustomSettings", (string)null);
                });

            modelBuilder.Entity("DrasaLio.ConfigurationManager.ResourceSettings", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                    b.Property<string>("LocaleMainCulture")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int?>("ProjectInstanceId")
                        .HasColumnType("int");

                    b.Property<string>("ResourceMainCulture")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("ResourcePath")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("ResourcePrefix")
                        .HasColumnType("nvarchar(max)");

                    b.HasKey("Id");

                    b.HasIndex("ProjectInstanceId");

                    b.ToTable("ResourceSettings", (string)null);
                });

            modelBuilder.Entity("DrasaLio.ConfigurationManager.UserResource", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                    b.Property<string>("Name")
                        .HasColumnType("nvarchar(max)");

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

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("UId"));

                    b.Property<bool>("Changed")
                        .HasColumnType("bit");

                    b.Property<Guid>("DefaultAppView")
                        .HasColumnType("uniqueidentifier");

                    b.Property<Guid>("DefaultTable")
                        .HasColumnType("uniqueidentifier");

                    b.Property<Guid>("ID")
                        .HasColumnType("uniqueidentifier");

                    b.Property<bool>("Loading")
                        .HasColumnType("bit");

                    b.Property<string>("Name")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int?>("ProjectId")
                        .HasColumnType("int");

                    b.Property<int?>("TableUId")
                        .HasColumnType("int");

                    b.Property<DateTime>("Updated")
                        .HasColumnType("datetime2");

                    b.Property<string>("UserDefined")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("Version")
                        .HasColumnType("nvarchar(max)");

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

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("UId"));

                    b.Property<bool>("Active")
                        .HasColumnType("bit");

                    b.Property<string>("BeginDelimiter")
                        .HasColumnType("nvarchar(max)");

                    b.Property<bool>("Changed")
                        .HasColumnType("bit");

                    b.Property<string>("ConnectionString")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("ConnectionType")
                        .HasColumnType("int");

                    b.Property<int?>("DatabaseSharingConnectionUId")
                        .HasColumnType("int");

                    b.Property<string>("EndDelimiter")
                        .HasColumnType("nvarchar(max)");

                    b.Property<Guid>("ID")
                        .HasColumnType("uniqueidentifier");

                    b.Property<bool>("Loading")
                        .HasColumnType("bit");

                    b.Property<string>("Name")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("Order")
                        .HasColumnType("int");

                    b.Property<int?>("ProjectId")
                        .HasColumnType("int");

                    b.Property<DateTime>("Updated")
                        .HasColumnType("datetime2");

                    b.Property<string>("UserDefined")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("Version")
                        .HasColumnType("nvarchar(max)");

                    b.HasKey("UId");

                    b.HasIndex("DatabaseSharingConnectionUId");

                    b.HasIndex("ProjectId");

                    b.ToTable("Databases", (string)null);
                });

            modelBuilder.Entity("DrasaLio.DataDictionary.Field", b =>
                {
                    b.Property<int>("UId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("UId"));

                    b.Property<bool>("AllowValues")
                        .HasColumnType("bit");

                    b.Property<string>("AppearsInTableIDs")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("Caption")
                        .HasColumnType("nvarchar(max)");

                    b.Property<bool>("Changed")
                        .HasColumnType("bit");

                    b.Property<string>("Comments")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("ContentType")
                        .HasColumnType("int");

                    b.Property<int>("DefaultSummaryType")
                        .HasColumnType("int");

                    b.Property<string>("Discriminator")
                        .IsRequired()
                        .HasMaxLength(21)
                        .HasColumnType("nvarchar(21)");

                    b.Property<bool>("Favorite")
                        .HasColumnType("bit");

                    b.Property<string>("FieldName")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("FieldRefs")
                        .HasColumnType("nvarchar(max)");

                    b.Property<bool>("Filterable")
                        .HasColumnType("bit");

                    b.Property<string>("Format")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("Heading")
                        .HasColumnType("nvarchar(max)");

                    b.Property<Guid>("ID")
                        .HasColumnType("uniqueidentifier");

                    b.Property<bool>("Loading")
                        .HasColumnType("bit");

                    b.Property<string>("MetaDataRoles")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("Name")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("Order")
                        .HasColumnType("int");

                    b.Property<string>("PluginData")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int?>("ProjectId")
                        .HasColumnType("int");

                    b.Property<bool>("Reportable")
                        .HasColumnType("bit");

                    b.Property<bool>("Sortable")
                        .HasColumnType("bit");

                    b.Property<int>("TableUId")
                        .HasColumnType("int");

                    b.Property<Guid?>("TenantID")
                        .HasColumnType("uniqueidentifier");

                    b.Property<DateTime>("Updated")
                        .HasColumnType("datetime2");

                    b.Property<string>("UserDefined")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("ValueConverter")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("ValuesMethod")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("Version")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("_dataType")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("_outputDataType")
                        .HasColumnType("nvarchar(max)");

                    b.HasKey("UId");

                    b.HasIndex("ProjectId");

                    b.HasIndex("TableUId");

                    b.ToTable("Fields", (string)null);

                    b.HasDiscriminator().HasValue("Field");

                    b.UseTphMappingStrategy();
                });

            modelBuilder.Entity("DrasaLio.DataDictionary.Join", b =>
                {
                    b.Property<int>("UId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("UId"));

                    b.Property<bool>("Changed")
                        .HasColumnType("bit");

                    b.Property<string>("ChildFields")
                        .HasColumnType("nvarchar(max)");

                    b.Property<Guid>("ChildTableID")
                        .HasColumnType("uniqueidentifier");

                    b.Property<string>("ComplexExpression")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("HowToFilterUnfavoredTable")
                        .HasColumnType("int");

                    b.Property<Guid>("ID")
                        .HasColumnType("uniqueidentifier");

                    b.Property<int>("JoinType")
                        .HasColumnType("int");

                    b.Property<bool>("Loading")
                        .HasColumnType("bit");

                    b.Property<string>("Name")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("ParentFields")
                        .HasColumnType("nvarchar(max)");

                    b.Property<Guid>("ParentTableID")
                        .HasColumnType("uniqueidentifier");

                    b.Property<int?>("ProjectId")
                        .HasColumnType("int");

                    b.Property<DateTime>("Updated")
                        .HasColumnType("datetime2");

                    b.Property<string>("UserDefined")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("Version")
                        .HasColumnType("nvarchar(max)");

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

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("UId"));

                    b.Property<string>("ChildFieldID")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int?>("JoinUId")
                        .HasColumnType("int");

                    b.Property<string>("ParentFieldID")
                        .HasColumnType("nvarchar(max)");

                    b.HasKey("UId");

                    b.HasIndex("JoinUId");

                    b.ToTable("JoinExpression", (string)null);
                });

            modelBuilder.Entity("DrasaLio.DataDictionary.JoinTree", b =>
                {
                    b.Property<int>("UId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("UId"));

                    b.Property<bool>("Changed")
                        .HasColumnType("bit");

                    b.Property<Guid>("ID")
                        .HasColumnType("uniqueidentifier");

                    b.Property<bool>("Loading")
                        .HasColumnType("bit");

                    b.Property<string>("Name")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int?>("ProjectId")
                        .HasColumnType("int");

                    b.Property<DateTime>("Updated")
                        .HasColumnType("datetime2");

                    b.Property<string>("UserDefined")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("Version")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("_joinIDs")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("_tableIDs")
                        .HasColumnType("nvarchar(max)");

                    b.HasKey("UId");

                    b.HasIndex("ProjectId");

                    b.ToTable("JoinTrees", (string)null);
                });

            modelBuilder.Entity("DrasaLio.DataDictionary.MetaDataRole", b =>
                {
                    b.Property<int>("UId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("UId"));

                    b.Property<bool>("Changed")
                        .HasColumnType("bit");

                    b.Property<Guid>("ID")
                        .HasColumnType("uniqueidentifier");

                    b.Property<bool>("Internal")
                        .HasColumnType("bit");

                    b.Property<bool>("Loading")
                        .HasColumnType("bit");

                    b.Property<string>("Name")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int?>("ProjectId")
                        .HasColumnType("int");

                    b.Property<DateTime>("Updated")
                        .HasColumnType("datetime2");

                    b.Property<string>("UserDefined")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("Version")
                        .HasColumnType("nvarchar(max)");

                    b.HasKey("UId");

                    b.HasIndex("ProjectId");

                    b.ToTable("MetaDataRoles", (string)null);
                });

            modelBuilder.Entity("DrasaLio.DataDictionary.Parameter", b =>
                {
                    b.Property<int>("UId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("UId"));

                    b.Property<string>("Caption")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("Direction")
                        .HasColumnType("int");

                    b.Property<Guid>("ID")
                        .HasColumnType("uniqueidentifier");

                    b.Property<bool>("MultiValue")
                        .HasColumnType("bit");

                    b.Property<string>("Name")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int?>("ProjectId")
                        .HasColumnType("int");

                    b.Property<string>("SerializedType")
                        .HasColumnType("nvarchar(max)");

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

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("UId"));

                    b.Property<bool>("Changed")
                        .HasColumnType("bit");

                    b.Property<Guid>("ID")
                        .HasColumnType("uniqueidentifier");

                    b.Property<bool>("Loading")
                        .HasColumnType("bit");

                    b.Property<string>("Name")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int?>("ProjectId")
                        .HasColumnType("int");

                    b.Property<DateTime>("Updated")
                        .HasColumnType("datetime2");

                    b.Property<string>("UserDefined")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("Version")
                        .HasColumnType("nvarchar(max)");

                    b.HasKey("UId");

                    b.HasIndex("ProjectId");

                    b.ToTable("StoredProcedures", (string)null);
                });

            modelBuilder.Entity("DrasaLio.DataDictionary.Table", b =>
                {
                    b.Property<int>("UId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("UId"));

                    b.Property<string>("Caption")
                        .HasColumnType("nvarchar(max)");

                    b.Property<bool>("Changed")
                        .HasColumnType("bit");

                    b.Property<string>("DataGroupIDs")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("DatabaseUId")
                        .HasColumnType("int");

                    b.Property<bool>("Favorite")
                        .HasColumnType("bit");

                    b.Property<int?>("FieldUId")
                        .HasColumnType("int");

                    b.Property<Guid>("ID")
                        .HasColumnType("uniqueidentifier");

                    b.Property<bool>("Loading")
                        .HasColumnType("bit");

                    b.Property<string>("MetaDataRoles")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("Name")
                        .HasColumnType("nvarchar(max)");

                    b.Property<bool>("NoRefresh")
                        .HasColumnType("bit");

                    b.Property<int?>("OriginalTableUId")
                        .HasColumnType("int");

                    b.Property<string>("Plugin")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("PluginData")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int?>("ProjectId")
                        .HasColumnType("int");

                    b.Property<bool>("Reportable")
                        .HasColumnType("bit");

                    b.Property<string>("Schema")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("SubtableFilter")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("TableName")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime>("Updated")
                        .HasColumnType("datetime2");

                    b.Property<string>("UserDefined")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("Version")
                        .HasColumnType("nvarchar(max)");

                    b.Property<bool>("Virtual")
                        .HasColumnType("bit");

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

                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                    b.Property<string>("ADFSMetadataAddress")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("ADFSRealm")
                        .HasColumnType("nvarchar(max)");

                    b.Property<bool>("AllowAccessToReportsWhenNoAccessToFields")
                        .HasColumnType("bit");

                    b.Property<bool>("AllowMultipleDataSources")
                        .HasColumnType("bit");

                    b.Property<bool>("AllowPasswordResets")
                        .HasColumnType("bit");

                    b.Property<bool>("AlwaysAddDelimitersToNames")
                        .HasColumnType("bit");

                    b.Property<string>("ApplicationIcon")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("ApplicationName")
                        .HasColumnType("nvarchar(max)");

                    b.Property<bool>("AutomaticValuesQuery")
                        .HasColumnType("bit");

                    b.Property<string>("CompanyName")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("CompanyURL")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("CustomerPortalURL")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("DefaultApplicationView")
                        .HasColumnType("nvarchar(max)");

                    b.Property<bool>("DefaultAutoAddDistinct")
                        .HasColumnType("bit");

                    b.Property<string>("DefaultConnectionString")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("DefaultDataGroup")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("DefaultHowToFilterUnfavoredTable")
                        .HasColumnType("int");

                    b.Property<string>("DefaultLanguage")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("DefaultProvider")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("DefaultTable")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("DemoEmailFromAddress")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("DemoEmailFromName")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("DemoEmailPassword")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("DemoEmailSMTPPort")
                        .HasColumnType("int");

                    b.Property<string>("DemoEmailSMTPServer")
                        .HasColumnType("nvarchar(max)");

                    b.Property<bool>("DemoEmailUseSSL")
                        .HasColumnType("bit");

                    b.Property<string>("DemoEmailUserName")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("DemoVersionDays")
                        .HasColumnType("int");

                    b.Property<bool>("DisableSlideToggles")
                        .HasColumnType("bit");

                    b.Property<bool>("DisplayAllDataGroup")
                        .HasColumnType("bit");

                    b.Property<bool>("DisplaySourceDatabaseField")
                        .HasColumnType("bit");

                    b.Property<bool>("EnableFavorites")
                        .HasColumnType("bit");

                    b.Property<bool>("EncryptConnectionStrings")
                        .HasColumnType("bit");

                    b.Property<string>("EndUserHelpURL")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("FacebookAppID")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("FacebookAppSecret")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("FacebookID")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("GoogleClientID")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("GoogleClientSecret")
                        .HasColumnType("nvarchar(max)");

                    b.Property<bool>("ImpersonateSchedulerUser")
                        .HasColumnType("bit");

                    b.Property<bool>("IncludeJoinsInWhereClause")
                        .HasColumnType("bit");

                    b.Property<string>("KnowledgebaseURL")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("LogOffRedirect")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("LogoImage")
                        .HasColumnType("nvarchar(max)");

                    b.Property<bool>("MaintenanceReminder")
                        .HasColumnType("bit");

                    b.Property<int>("MaxLoginAttempts")
                        .HasColumnType("int");

                    b.Property<string>("MessagingPort")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("NewsFeedURL")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("OnlineUpdatesFile")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("OnlineUpdatesPassword")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("OnlineUpdatesURL")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("OnlineUpdatesUsername")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("OpenIdAuthority")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("OpenIdClientId")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("OpenIdClientSecret")
                        .HasColumnType("nvarchar(max)");

                    b.Property<Guid>("ProjectID")
                        .HasColumnType("uniqueidentifier");

                    b.Property<bool>("QueryPerformsJoins")
                        .HasColumnType("bit");

                    b.Property<string>("SalesEmail")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("SalesPhone")
                        .HasColumnType("nvarchar(max)");

                    b.Property<bool>("SendTicketsToSupportEmail")
                        .HasColumnType("bit");

                    b.Property<string>("ShortApplicationName")
                        .HasColumnType("nvarchar(max)");

                    b.Property<bool>("SkipSchemaRetrieval")
                        .HasColumnType("bit");

                    b.Property<string>("SupportContactInfo")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("SupportEmail")
                        .HasColumnType("nvarchar(max)");

                    b.Property<bool>("SupportMultiLanguages")
                        .HasColumnType("bit");

                    b.Property<bool>("SupportOnlineUpdates")
                        .HasColumnType("bit");

                    b.Property<bool>("SupportTenants")
                        .HasColumnType("bit");

                    b.Property<string>("SupportURL")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("TenantIDField")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("TenantIDFieldType")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("Timeout")
                        .HasColumnType("int");

                    b.Property<string>("TwitterConsumerKey")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("TwitterConsumerSecret")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("TwitterID")
                        .HasColumnType("nvarchar(max)");

                    b.Property<bool>("UseApplicationViewsByDefault")
                        .HasColumnType("bit");

                    b.Property<bool>("UseRtrimCollationForInMemoryJoins")
                        .HasColumnType("bit");

                    b.Property<bool>("UseWithNoLock")
                        .HasColumnType("bit");

                    b.Property<bool>("UsersCanRegister")
                        .HasColumnType("bit");

                    b.HasKey("Id");

                    b.ToTable("Projects", (string)null);
                });

            modelBuilder.Entity("DrasaLio.DataDictionary.CalculatedField", b =>
                {
                    b.HasBaseType("DrasaLio.DataDictionary.Field");

                    b.Property<string>("Expression")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("ExpressionType")
                        .HasColumnType("int");

                    b.Property<bool>("UserDefinedFormula")
                        .HasColumnType("bit");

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
                    b.HasOne("DrasaLio.DataDictionary.Database", "DatabaseSharingConnection")
                        .WithMany()
                        .HasForeignKey("DatabaseSharingConnectionUId");

                    b.HasOne("DrasaLio.EFModels.ProjectInstance", "Project")
                        .WithMany()
                        .HasForeignKey("ProjectId")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.Navigation("DatabaseSharingConnection");

                    b.Navigation("Project");
                });

            modelBuilder.Entity("DrasaLio.DataDictionary.Field", b =>
                {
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
