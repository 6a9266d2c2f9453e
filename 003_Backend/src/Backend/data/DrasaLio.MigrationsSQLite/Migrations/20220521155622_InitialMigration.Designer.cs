using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;

#nullable disable

namespace DrasaLio.MigrationsSQLite.Migrations;

[DbContext(typeof(DrasaLioContext))]
[Migration("20220521155622_InitialMigration")]
public partial class InitialMigration : Migration
{
    /// <inheritdoc />
    protected override void BuildTargetModel(ModelBuilder modelBuilder)
    {
#pragma warning disable 612, 618
        modelBuilder.HasAnnotation("ProductVersion", "8.0.5");

        modelBuilder.Entity("DrasaLio.ConfigurationManager.ConnectionSetting", b =>
            {
                b.Property<Guid>("ID")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("TEXT");

                b.Property<string>("ConnectionString")
                    .HasColumnType("TEXT");

                b.Property<bool>("Encrypt")
                    .HasColumnType("INTEGER");

                b.Property<string>("Name")
                    .HasColumnType("TEXT");

                b.Property<int?>("ProjectInstanceId")
                    .HasColumnType("INTEGER");

                b.Property<string>("ProviderName")
                    .HasColumnType("TEXT");

                b.HasKey("ID");

                b.HasIndex("ProjectInstanceId");

                b.ToTable("ConnectionSetting", (string)null);
            });

        modelBuilder.Entity("DrasaLio.ConfigurationManager.CustomProjectSetting", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<string>("Caption")
                    .HasColumnType("TEXT");

                b.Property<string>("DefaultValue")
                    .HasColumnType("TEXT");

                b.Property<string>("Name")
                    .HasColumnType("TEXT");

                b.Property<int>("ProjectId")
                    .HasColumnType("INTEGER");

                b.Property<string>("Type")
                    .HasColumnType("TEXT");

                b.HasKey("Id");

                b.HasIndex("ProjectId");

                b.ToTable("CustomSettings", (string)null);
            });

        modelBuilder.Entity("DrasaLio.ConfigurationManager.ResourceSettings", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<string>("LocaleMainCulture")
                    .HasColumnType("TEXT");

                b.Property<int?>("ProjectInstanceId")
                    .HasColumnType("INTEGER");

                b.Property<string>("ResourceMainCulture")
                    .HasColumnType("TEXT");

                b.Property<string>("ResourcePath")
                    .HasColumnType("TEXT");

                b.Property<string>("ResourcePrefix")
                    .HasColumnType("TEXT");

                b.HasKey("Id");

                b.HasIndex("ProjectInstanceId");

                b.ToTable("ResourceSettings", (string)null);
            });

        modelBuilder.Entity("DrasaLio.ConfigurationManager.UserResource", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<string>("Name")
                    .HasColumnType("TEXT");

                b.Property<int>("ProjectId")
                    .HasColumnType("INTEGER");

                b.Property<int>("Rights")
                    .HasColumnType("INTEGER");

                b.HasKey("Id");

                b.HasIndex("ProjectId");

                b.ToTable("UserResources", (string)null);
            });

        modelBuilder.Entity("DrasaLio.DataDictionary.DataGroup", b =>
            {
                b.Property<int>("UId")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<bool>("Changed")
                    .HasColumnType("INTEGER");

                b.Property<Guid>("DefaultAppView")
                    .HasColumnType("TEXT");

                b.Property<Guid>("DefaultTable")
                    .HasColumnType("TEXT");

                b.Property<Guid>("ID")
                    .HasColumnType("TEXT");

                b.Property<bool>("Loading")
                    .HasColumnType("INTEGER");

                b.Property<string>("Name")
                    .HasColumnType("TEXT");

                b.Property<int?>("ProjectId")
                    .HasColumnType("INTEGER");

                b.Property<int?>("TableUId")
                    .HasColumnType("INTEGER");

                b.Property<DateTime>("Updated")
                    .HasColumnType("TEXT");

                b.Property<string>("UserDefined")
                    .HasColumnType("TEXT");

                b.Property<string>("Version")
                    .HasColumnType("TEXT");

                b.HasKey("UId");

                b.HasIndex("ProjectId");

                b.HasIndex("TableUId");

                b.ToTable("DataGroups", (string)null);
            });

        modelBuilder.Entity("DrasaLio.DataDictionary.Database", b =>
            {
                b.Property<int>("UId")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<bool>("Active")
                    .HasColumnType("INTEGER");

                b.Property<string>("BeginDelimiter")
                    .HasColumnType("TEXT");

                b.Property<bool>("Changed")
                    .HasColumnType("INTEGER");

                b.Property<string>("ConnectionString")
                    .HasColumnType("TEXT");

                b.Property<int>("ConnectionType")
                    .HasColumnType("INTEGER");

                b.Property<int?>("DatabaseSharingConnectionUId")
                    .HasColumnType("INTEGER");

                b.Property<string>("EndDelimiter")
                    .HasColumnType("TEXT");

                b.Property<Guid>("ID")
                    .HasColumnType("TEXT");

                b.Property<bool>("Loading")
                    .HasColumnType("INTEGER");

                b.Property<string>("Name")
                    .HasColumnType("TEXT");

                b.Property<int>("Order")
                    .HasColumnType("INTEGER");

                b.Property<int?>("ProjectId")
                    .HasColumnType("INTEGER");

                b.Property<DateTime>("Updated")
                    .HasColumnType("TEXT");

                b.Property<string>("UserDefined")
                    .HasColumnType("TEXT");

                b.Property<string>("Version")
                    .HasColumnType("TEXT");

                b.HasKey("UId");

                b.HasIndex("DatabaseSharingConnectionUId");

                b.HasIndex("ProjectId");

                b.ToTable("Databases", (string)null);
            });

        modelBuilder.Entity("DrasaLio.DataDictionary.Field", b =>
            {
                b.Property<int>("UId")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<bool>("AllowValues")
                    .HasColumnType("INTEGER");

                b.Property<string>("AppearsInTableIDs")
                    .HasColumnType("TEXT");

                b.Property<string>("Caption")
                    .HasColumnType("TEXT");

                b.Property<bool>("Changed")
                    .HasColumnType("INTEGER");

                b.Property<string>("Comments")
                    .HasColumnType("TEXT");

                b.Property<int>("ContentType")
                    .HasColumnType("INTEGER");

                b.Property<int>("DefaultSummaryType")
                    .HasColumnType("INTEGER");

                b.Property<string>("Discriminator")
                    .IsRequired()
                    .HasMaxLength(21)
                    .HasColumnType("TEXT");

                b.Property<bool>("Favorite")
                    .HasColumnType("INTEGER");

                b.Property<string>("FieldName")
                    .HasColumnType("TEXT");

                b.Property<string>("FieldRefs")
                    .HasColumnType("TEXT");

                b.Property<bool>("Filterable")
                    .HasColumnType("INTEGER");

                b.Property<string>("Format")
                    .HasColumnType("TEXT");

                b.Property<string>("Heading")
                    .HasColumnType("TEXT");

                b.Property<Guid>("ID")
                    .HasColumnType("TEXT");

                b.Property<bool>("Loading")
                    .HasColumnType("INTEGER");

                b.Property<string>("MetaDataRoles")
                    .HasColumnType("TEXT");

                b.Property<string>("Name")
                    .HasColumnType("TEXT");

                b.Property<int>("Order")
                    .HasColumnType("INTEGER");

                b.Property<string>("PluginData")
                    .HasColumnType("TEXT");

                b.Property<int?>("ProjectId")
                    .HasColumnType("INTEGER");

                b.Property<bool>("Reportable")
                    .HasColumnType("INTEGER");

                b.Property<bool>("Sortable")
                    .HasColumnType("INTEGER");

                b.Property<int>("TableUId")
                    .HasColumnType("INTEGER");

                b.Property<Guid?>("TenantID")
                    .HasColumnType("TEXT");

                b.Property<DateTime>("Updated")
                    .HasColumnType("TEXT");

                b.Property<string>("UserDefined")
                    .HasColumnType("TEXT");

                b.Property<string>("ValueConverter")
                    .HasColumnType("TEXT");

                b.Property<string>("ValuesMethod")
                    .HasColumnType("TEXT");

                b.Property<string>("Version")
                    .HasColumnType("TEXT");

                b.Property<string>("_dataType")
                    .HasColumnType("TEXT");

                b.Property<string>("_outputDataType")
                    .HasColumnType("TEXT");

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
                    .HasColumnType("INTEGER");

                b.Property<bool>("Changed")
                    .HasColumnType("INTEGER");

                b.Property<string>("ChildFields")
                    .HasColumnType("TEXT");

                b.Property<Guid>("ChildTableID")
                    .HasColumnType("TEXT");

                b.Property<string>("ComplexExpression")
                    .HasColumnType("TEXT");

                b.Property<int>("HowToFilterUnfavoredTable")
                    .HasColumnType("INTEGER");

                b.Property<Guid>("ID")
                    .HasColumnType("TEXT");

                b.Property<int>("JoinType")
                    .HasColumnType("INTEGER");

                b.Property<bool>("Loading")
                    .HasColumnType("INTEGER");

                b.Property<string>("Name")
                    .HasColumnType("TEXT");

                b.Property<string>("ParentFields")
                    .HasColumnType("TEXT");

                b.Property<Guid>("ParentTableID")
                    .HasColumnType("TEXT");

                b.Property<int?>("ProjectId")
                    .HasColumnType("INTEGER");

                b.Property<DateTime>("Updated")
                    .HasColumnType("TEXT");

                b.Property<string>("UserDefined")
                    .HasColumnType("TEXT");

                b.Property<string>("Version")
                    .HasColumnType("TEXT");

                b.Property<int>("Weight")
                    .HasColumnType("INTEGER");

                b.HasKey("UId");

                b.HasIndex("ProjectId");

                b.ToTable("Joins", (string)null);
            });

        modelBuilder.Entity("DrasaLio.DataDictionary.JoinExpression", b =>
            {
                b.Property<int>("UId")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<string>("ChildFieldID")
                    .HasColumnType("TEXT");

                b.Property<int?>("JoinUId")
                    .HasColumnType("INTEGER");

                b.Property<string>("ParentFieldID")
                    .HasColumnType("TEXT");

                b.HasKey("UId");

                b.HasIndex("JoinUId");

                b.ToTable("JoinExpression", (string)null);
            });

        modelBuilder.Entity("DrasaLio.DataDictionary.JoinTree", b =>
            {
                b.Property<int>("UId")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<bool>("Changed")
                    .HasColumnType("INTEGER");

                b.Property<Guid>("ID")
                    .HasColumnType("TEXT");

                b.Property<bool>("Loading")
                    .HasColumnType("INTEGER");

                b.Property<string>("Name")
                    .HasColumnType("TEXT");

                b.Property<int?>("ProjectId")
                    .HasColumnType("INTEGER");

                b.Property<DateTime>("Updated")
                    .HasColumnType("TEXT");

                b.Property<string>("UserDefined")
                    .HasColumnType("TEXT");

                b.Property<string>("Version")
                    .HasColumnType("TEXT");

                b.Property<string>("_joinIDs")
                    .HasColumnType("TEXT");

                b.Property<string>("_tableIDs")
                    .HasColumnType("TEXT");

                b.HasKey("UId");

                b.HasIndex("ProjectId");

                b.ToTable("JoinTrees", (string)null);
            });

        modelBuilder.Entity("DrasaLio.DataDictionary.MetaDataRole", b =>
            {
                b.Property<int>("UId")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<bool>("Changed")
                    .HasColumnType("INTEGER");

                b.Property<Guid>("ID")
                    .HasColumnType("TEXT");

                b.Property<bool>("Internal")
                    .HasColumnType("INTEGER");

                b.Property<bool>("Loading")
                    .HasColumnType("INTEGER");

                b.Property<string>("Name")
                    .HasColumnType("TEXT");

                b.Property<int?>("ProjectId")
                    .HasColumnType("INTEGER");

                b.Property<DateTime>("Updated")
                    .HasColumnType("TEXT");

                b.Property<string>("UserDefined")
                    .HasColumnType("TEXT");

                b.Property<string>("Version")
                    .HasColumnType("TEXT");

                b.HasKey("UId");

                b.HasIndex("ProjectId");

                b.ToTable("MetaDataRoles", (string)null);
            });

        modelBuilder.Entity("DrasaLio.DataDictionary.Parameter", b =>
            {
                b.Property<int>("UId")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<string>("Caption")
                    .HasColumnType("TEXT");

                b.Property<int>("Direction")
                    .HasColumnType("INTEGER");

                b.Property<Guid>("ID")
                    .HasColumnType("TEXT");

                b.Property<bool>("MultiValue")
                    .HasColumnType("INTEGER");

                b.Property<string>("Name")
                    .HasColumnType("TEXT");

                b.Property<int?>("ProjectId")
                    .HasColumnType("INTEGER");

                b.Property<string>("SerializedType")
                    .HasColumnType("TEXT");

                b.Property<int?>("StoredProcedureUId")
                    .HasColumnType("INTEGER");

                b.HasKey("UId");

                b.HasIndex("ProjectId");

                b.HasIndex("StoredProcedureUId");

                b.ToTable("Parameters", (string)null);
            });

        modelBuilder.Entity("DrasaLio.DataDictionary.StoredProcedure", b =>
            {
                b.Property<int>("UId")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<bool>("Changed")
                    .HasColumnType("INTEGER");

                b.Property<Guid>("ID")
                    .HasColumnType("TEXT");

                b.Property<bool>("Loading")
                    .HasColumnType("INTEGER");

                b.Property<string>("Name")
                    .HasColumnType("TEXT");

                b.Property<int?>("ProjectId")
                    .HasColumnType("INTEGER");

                b.Property<DateTime>("Updated")
                    .HasColumnType("TEXT");

                b.Property<string>("UserDefined")
                    .HasColumnType("TEXT");

                b.Property<string>("Version")
                    .HasColumnType("TEXT");

                b.HasKey("UId");

                b.HasIndex("ProjectId");

                b.ToTable("StoredProcedures", (string)null);
            });

        modelBuilder.Entity("DrasaLio.DataDictionary.Table", b =>
            {
                b.Property<int>("UId")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<string>("Caption")
                    .HasColumnType("TEXT");

                b.Property<bool>("Changed")
                    .HasColumnType("INTEGER");

                b.Property<string>("DataGroupIDs")
                    .HasColumnType("TEXT");

                b.Property<int>("DatabaseUId")
                    .HasColumnType("INTEGER");

                b.Property<bool>("Favorite")
                    .HasColumnType("INTEGER");

                b.Property<int?>("FieldUId")
                    .HasColumnType("INTEGER");

                b.Property<Guid>("ID")
                    .HasColumnType("TEXT");

                b.Property<bool>("Loading")
                    .HasColumnType("INTEGER");

                b.Property<string>("MetaDataRoles")
                    .HasColumnType("TEXT");

                b.Property<string>("Name")
                    .HasColumnType("TEXT");

                b.Property<bool>("NoRefresh")
                    .HasColumnType("INTEGER");

                b.Property<int?>("OriginalTableUId")
                    .HasColumnType("INTEGER");

                b.Property<string>("Plugin")
                    .HasColumnType("TEXT");

                b.Property<string>("PluginData")
                    .HasColumnType("TEXT");

                b.Property<int?>("ProjectId")
                    .HasColumnType("INTEGER");

                b.Property<bool>("Reportable")
                    .HasColumnType("INTEGER");

                b.Property<string>("Schema")
                    .HasColumnType("TEXT");

                b.Property<string>("SubtableFilter")
                    .HasColumnType("TEXT");

                b.Property<string>("TableName")
                    .HasColumnType("TEXT");

                b.Property<DateTime>("Updated")
                    .HasColumnType("TEXT");

                b.Property<string>("UserDefined")
                    .HasColumnType("TEXT");

                b.Property<string>("Version")
                    .HasColumnType("TEXT");

                b.Property<bool>("Virtual")
                    .HasColumnType("INTEGER");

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
                    .HasColumnType("INTEGER");

                b.Property<string>("ADFSMetadataAddress")
                    .HasColumnType("TEXT");

                b.Property<string>("ADFSRealm")
                    .HasColumnType("TEXT");

                b.Property<bool>("AllowAccessToReportsWhenNoAccessToFields")
                    .HasColumnType("INTEGER");

                b.Property<bool>("AllowMultipleDataSources")
                    .HasColumnType("INTEGER");

                b.Property<bool>("AllowPasswordResets")
                    .HasColumnType("INTEGER");

                b.Property<bool>("AlwaysAddDelimitersToNames")
                    .HasColumnType("INTEGER");

                b.Property<string>("ApplicationIcon")
                    .HasColumnType("TEXT");

                b.Property<string>("ApplicationName")
                    .HasColumnType("TEXT");

                b.Property<bool>("AutomaticValuesQuery")
                    .HasColumnType("INTEGER");

                b.Property<string>("CompanyName")
                    .HasColumnType("TEXT");

                b.Property<string>("CompanyURL")
                    .HasColumnType("TEXT");

                b.Property<string>("CustomerPortalURL")
                    .HasColumnType("TEXT");

                b.Property<string>("DefaultApplicationView")
                    .HasColumnType("TEXT");

                b.Property<bool>("DefaultAutoAddDistinct")
                    .HasColumnType("INTEGER");

                b.Property<string>("DefaultConnectionString")
                    .HasColumnType("TEXT");

                b.Property<string>("DefaultDataGroup")
                    .HasColumnType("TEXT");

                b.Property<int>("DefaultHowToFilterUnfavoredTable")
                    .HasColumnType("INTEGER");

                b.Property<string>("DefaultLanguage")
                    .HasColumnType("TEXT");

                b.Property<string>("DefaultProvider")
                    .HasColumnType("TEXT");

                b.Property<string>("DefaultTable")
                    .HasColumnType("TEXT");

                b.Property<string>("DemoEmailFromAddress")
                    .HasColumnType("TEXT");

                b.Property<string>("DemoEmailFromName")
                    .HasColumnType("TEXT");

                b.Property<string>("DemoEmailPassword")
                    .HasColumnType("TEXT");

                b.Property<int>("DemoEmailSMTPPort")
                    .HasColumnType("INTEGER");

                b.Property<string>("DemoEmailSMTPServer")
                    .HasColumnType("TEXT");

                b.Property<bool>("DemoEmailUseSSL")
                    .HasColumnType("INTEGER");

                b.Property<string>("DemoEmailUserName")
                    .HasColumnType("TEXT");

                b.Property<int>("DemoVersionDays")
                    .HasColumnType("INTEGER");

                b.Property<bool>("DisableSlideToggles")
                    .HasColumnType("INTEGER");

                b.Property<bool>("DisplayAllDataGroup")
                    .HasColumnType("INTEGER");

                b.Property<bool>("DisplaySourceDatabaseField")
                    .HasColumnType("INTEGER");

                b.Property<bool>("EnableFavorites")
                    .HasColumnType("INTEGER");

                b.Property<bool>("EncryptConnectionStrings")
                    .HasColumnType("INTEGER");

                b.Property<string>("EndUserHelpURL")
                    .HasColumnType("TEXT");

                b.Property<string>("FacebookAppID")
                    .HasColumnType("TEXT");

                b.Property<string>("FacebookAppSecret")
                    .HasColumnType("TEXT");

                b.Property<string>("FacebookID")
                    .HasColumnType("TEXT");

                b.Property<string>("GoogleClientID")
                    .HasColumnType("TEXT");

                b.Property<string>("GoogleClientSecret")
                    .HasColumnType("TEXT");

                b.Property<bool>("ImpersonateSchedulerUser")
                    .HasColumnType("INTEGER");

                b.Property<bool>("IncludeJoinsInWhereClause")
                    .HasColumnType("INTEGER");

                b.Property<string>("KnowledgebaseURL")
                    .HasColumnType("TEXT");

                b.Property<string>("LogOffRedirect")
                    .HasColumnType("TEXT");

                b.Property<string>("LogoImage")
                    .HasColumnType("TEXT");

                b.Property<bool>("MaintenanceReminder")
                    .HasColumnType("INTEGER");

                b.Property<int>("MaxLoginAttempts")
                    .HasColumnType("INTEGER");

                b.Property<string>("MessagingPort")
                    .HasColumnType("TEXT");

                b.Property<string>("NewsFeedURL")
                    .HasColumnType("TEXT");

                b.Property<string>("OnlineUpdatesFile")
                    .HasColumnType("TEXT");

                b.Property<string>("OnlineUpdatesPassword")
                    .HasColumnType("TEXT");

                b.Property<string>("OnlineUpdatesURL")
                    .HasColumnType("TEXT");

                b.Property<string>("OnlineUpdatesUsername")
                    .HasColumnType("TEXT");

                b.Property<string>("OpenIdAuthority")
                    .HasColumnType("TEXT");

                b.Property<string>("OpenIdClientId")
                    .HasColumnType("TEXT");

                b.Property<string>("OpenIdClientSecret")
                    .HasColumnType("TEXT");

                b.Property<Guid>("ProjectID")
                    .HasColumnType("TEXT");

                b.Property<bool>("QueryPerformsJoins")
                    .HasColumnType("INTEGER");

                b.Property<string>("SalesEmail")
                    .HasColumnType("TEXT");

                b.Property<string>("SalesPhone")
                    .HasColumnType("TEXT");

                b.Property<bool>("SendTicketsToSupportEmail")
                    .HasColumnType("INTEGER");

                b.Property<string>("ShortApplicationName")
                    .HasColumnType("TEXT");

                b.Property<bool>("SkipSchemaRetrieval")
                    .HasColumnType("INTEGER");

                b.Property<string>("SupportContactInfo")
                    .HasColumnType("TEXT");

                b.Property<string>("SupportEmail")
                    .HasColumnType("TEXT");

                b.Property<bool>("SupportMultiLanguages")
                    .HasColumnType("INTEGER");

                b.Property<bool>("SupportOnlineUpdates")
                    .HasColumnType("INTEGER");

                b.Property<bool>("SupportTenants")
                    .HasColumnType("INTEGER");

                b.Property<string>("SupportURL")
                    .HasColumnType("TEXT");

                b.Property<string>("TenantIDField")
                    .HasColumnType("TEXT");

                b.Property<string>("TenantIDFieldType")
                    .HasColumnType("TEXT");

                b.Property<int>("Timeout")
                    .HasColumnType("INTEGER");

                b.Property<string>("TwitterConsumerKey")
                    .HasColumnType("TEXT");

                b.Property<string>("TwitterConsumerSecret")
                    .HasColumnType("TEXT");

                b.Property<string>("TwitterID")
                    .HasColumnType("TEXT");

                b.Property<bool>("UseApplicationViewsByDefault")
                    .HasColumnType("INTEGER");

                b.Property<bool>("UseRtrimCollationForInMemoryJoins")
                    .HasColumnType("INTEGER");

                b.Property<bool>("UseWithNoLock")
                    .HasColumnType("INTEGER");

                b.Property<bool>("UsersCanRegister")
                    .HasColumnType("INTEGER");

                b.HasKey("Id");

                b.ToTable("Projects", (string)null);
            });

        modelBuilder.Entity("DrasaLio.DataDictionary.CalculatedField", b =>
            {
                b.HasBaseType("DrasaLio.DataDictionary.Field");

                b.Property<string>("Expression")
                    .HasColumnType("TEXT");

                b.Property<int>("ExpressionType")
                    .HasColumnType("INTEGER");

                b.Property<bool>("UserDefinedFormula")
                    .HasColumnType("INTEGER");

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
