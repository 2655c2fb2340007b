/*
 * Keeps a SQL Server database's schema version in step with the version and build compiled into
 * the application, and starts an external updater when the application is the older side.
 * InitSystemTablesAndData creates two tables if they are missing: a registry of upgrade scripts
 * and a one-row-per-program version table. It seeds the version row and then hands over to
 * VersionControl. VersionControl asks VersionChecking for a status, which also registers the
 * current scripts through RegisterScript, then prompts on the console and runs pending scripts
 * with RunUpdateScript. It then checks again and ends the process if the database still does not
 * match or a required script has not run cleanly. The lazy singleton supplies the program name,
 * version and path; each database method opens and closes its own connection.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Extensions.Configuration;

namespace SmartPriceChecker.SmartUpdater
{
    /// <summary>
    /// Combines a lazily created instance, which carries this program's identity and executable
    /// path, with static database and process helpers; the static methods use an instance only to
    /// read ProgramName, ProgramVersion and ProgramPath through Instance().
    /// </summary>
    public class SmartUpdaterInfo
    {
        #region Private Members

        /// <summary>
        /// Created on the first call to Instance() and shared from then on by every static method
        /// that reads the program name, version or path.
        /// </summary>
        private static SmartUpdaterInfo FInstance;
        private IConfiguration _configuration;
        /// <summary>
        /// Set to the entry assembly's location with an .exe extension by the protected
        /// constructor. RunUpdateScript looks for script files in this directory. Objects built
        /// with the public constructor leave it null until it is assigned.
        /// </summary>
        private String FProgramPath;

        #endregion

        #region Constant

        /// <summary>
        /// Keys of the key=value pairs that getProgramCommand joins into the updater's command
        /// line.
        /// </summary>
        public const string ParamProgramName = "ProgramName";
        public const string ParamProgramVersion = "ProgramVersion";
        public const string ParamProgramBuildNo = "ProgramBuild";
        public const string ParamProgramPath = "ProgramPath";
        public const string ParamCoverYearVersion = "CoverYearVersion";

        /// <summary>
        /// Fixed location that OpenSmartUpdater launches; if the file cannot be started, the
        /// exception is only written to the console.
        /// </summary>
        public const string SmartUpdaterPath = @"C:\EldeNix\SmartUpdater\SmartUpdater.exe";
        public const string DEBUG_SmartUpdaterPath = @"E:\Working Directory\SmartUpdater\SmartUpdater\bin\Debug\SmartUpdater.exe";

        #endregion

        #region "Program Configuration"

        /// <summary>
        /// ProductVersion and ProductBuild are the application's side of every version comparison.
        /// VersionChecking converts both with Convert.ToDecimal, so they must stay parseable
        /// numbers: "2023.1" becomes 2023.1 and "0003" becomes 3. The string forms, with leading
        /// zeros, are used in the text keys of the script table.
        /// </summary>
        public const string ProductName = "GalsaRo Price Checker";
        public const string ProductVersion = "2023.1";
        public const string ProductBuild = "0003";

        /// <summary>
        /// GalsaRo build number that is used for product upgrade
        /// </summary>
        public const string GalsaRoCompatibleVersion = "2021.3 Build 0000";

        /// <summary>
        /// RegisterScript files UpdateScriptName under the current ProductBuild and
        /// UpgradeScriptName under build "0000". RunUpdateScript reads both files from the
        /// program's directory by these exact names.
        /// </summary>
        public const string UpdateScriptName = "GalsaRoPriceChecker_Upgrade_2023_1_Build0003.sql";
        public const string UpgradeScriptName = "GalsaRoPriceChecker_Upgrade_2023_1_Build0000.sql";

        #endregion
        
        /// <summary>
        /// Stores only the configuration; ProgramPath stays unset, unlike in the protected
        /// constructor that Instance() uses.
        /// </summary>
        public SmartUpdaterInfo(
            IConfiguration configuration)
        {
            _configuration = configuration;
        }

        #region Properties

        /// <summary>
        /// Used as AcSystemID in the version table and as ProductName in the script table, so every
        /// query for this program's rows filters by this value.
        /// </summary>
        public string ProgramName
        {
            get { return "GalsaRoPriceChecker"; }
        }

        public string ProgramVersion
        {
            get { return  ProductVersion; }
        }

        public string ProgramBuildNo
        {
            get { return ProductBuild; }
        }

        public string ProgramPath
        {
            get { return FProgramPath; }
            set { FProgramPath = value; }
        }

        #endregion

        #region Constructor & Destructor

        /// <summary>
        /// Used by Instance(). Takes the path from the entry assembly, so the scripts are looked up
        /// next to the program that was started and not next to this library.
        /// </summary>
        protected SmartUpdaterInfo()
        {
            this.ProgramPath = Path.ChangeExtension(Assembly.GetEntryAssembly().Location, ".exe");
        }

        /// <summary>
        /// Returns the stored instance, creating it on the first call; later calls return the same
        /// object.
        /// </summary>
        public static SmartUpdaterInfo Instance()
        {
            if (FInstance == null)
                FInstance = new SmartUpdaterInfo();

            return FInstance;
        }


        #endregion

        #region Mathods

        /// <summary>
        /// Produces semicolon-separated key=value pairs for the updater's command line, for example
        /// "ProgramName=GalsaRoPriceChecker;ProgramVersion=2023.1;...". CoverYearVersion is always
        /// "9999".
        /// </summary>
        public String getProgramCommand()
        {
            // ProgramPath is inserted as it is, so the updater receives the full path of the entry
            // executable as the ProgramPath value.
            return string.Format(@"{0}={1};{2}={3};{4}={5};{6}={7};{8}={9}",
                                          ParamProgramName, this.ProgramName,
                                          ParamProgramVersion, this.ProgramVersion,
                                          ParamProgramBuildNo, this.ProgramBuildNo,
                                          ParamProgramPath, this.ProgramPath,
                                          ParamCoverYearVersion, "9999");

        }

        /// <summary>
        /// Matches processes by name without the .exe extension. It kills each one and waits for it
        /// to exit, so no old updater is still running when OpenSmartUpdater starts a new one. With
        /// no match, the loop does nothing.
        /// </summary>
        public static void KillSmartUpdater()
        {
            Process[] GmRemoteControlProcesses = System.Diagnostics.Process.GetProcessesByName("SmartUpdater");

            foreach (var t in GmRemoteControlProcesses)
            {
                t.Kill();
                t.WaitForExit();
            }

        }

        /// <summary>
        /// Kills any running updater first, then starts the executable at the fixed path with this
        /// program's key=value command line as its arguments.
        /// </summary>
        public static void OpenSmartUpdater()
        {
            KillSmartUpdater();

            try
            {
                Process.Start(SmartUpdaterInfo.SmartUpdaterPath, SmartUpdaterInfo.Instance().getProgramCommand());
            }
            catch (Exception E)
            {
                Console.WriteLine("SmartUpdater.exe Not Found", E);
            }
        }

        /// <summary>
        /// The order matters. Both tables must exist before the default row is inserted, and the
        /// row must exist before VersionControl compares versions. Database errors in the first
        /// three steps are logged, and the next step still runs.
        /// </summary>
        public static void InitSystemTablesAndData()
        {
            CreateSmartUpdaterTableToDB();

            CreateSmartUpdaterTableToDB_AcSystemPriceChecker();
            InsertDefaultRecord_AcSystemPriceChecker();
            VersionControl();
        }

        /// <summary>
        /// Create the system tables into database
        /// </summary>
        public static void CreateSmartUpdaterTableToDB()
        {
            StringBuilder vSb = new StringBuilder();

            // The existence check makes the script safe to run on every start, because it does
            // nothing once the table exists. The key is ProductName, ProductVersion, ProductBuild
            // and ScriptSeq, so one row stands for one script file of one version and build. The
            // 'Y'/'N' flag columns and the 4000-character ErrorLog match the values that
            // RunUpdateScript writes.
            vSb.AppendLine("IF not exists (select * from dbo.sysobjects where id = object_id(N'[dbo].[AcSmartUpdaterPriceChecker]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)");
            vSb.AppendLine("BEGIN");
            vSb.AppendLine("CREATE TABLE [dbo].[AcSmartUpdaterPriceChecker](");
            vSb.AppendLine("[ProductName] [nvarchar](50) NOT NULL,");
            vSb.AppendLine("[ProductVersion] [nvarchar](20) NOT NULL,");
            vSb.AppendLine("[ProductBuild] [nvarchar](10) NOT NULL,");
            vSb.AppendLine("[ScriptSeq] [int] NOT NULL DEFAULT ((1)),");
            vSb.AppendLine("[ScriptFileName] [nvarchar](50) NOT NULL,");
            vSb.AppendLine("[IsScriptRun] [nvarchar](1) NOT NULL DEFAULT (N'N'),");
            vSb.AppendLine("[ScriptRunCount] [int] NOT NULL DEFAULT ((0)),");
            vSb.AppendLine("[IsScriptRunHasError] [nvarchar](1) NOT NULL DEFAULT (N'N'),");
            vSb.AppendLine("[ScriptRunDate] [datetime] NULL,");
            vSb.AppendLine("[ErrorLog] [nvarchar](4000) NULL,");
            vSb.AppendLine("CONSTRAINT [PK_AcSmartUpdaterPriceChecker] PRIMARY KEY CLUSTERED");
            vSb.AppendLine("(");
            vSb.AppendLine("[ProductName] ASC,");
            vSb.AppendLine("[ProductVersion] ASC,");
            vSb.AppendLine("[ProductBuild] ASC,");
            vSb.AppendLine("[ScriptSeq] ASC");
            vSb.AppendLine(")");
            vSb.AppendLine(") ON [PRIMARY]");
            vSb.AppendLine("END");

            // Each method reads appsettings.json from the working directory again and uses the
            // "GalsaRo" connection string. A missing string throws from ToString before the try
            // block.
            IConfigurationRoot vConfiguration = new ConfigurationBuilder().AddJsonFile("appsettings.json").Build();
            String vConnectionString = vConfiguration.GetConnectionString("GalsaRo").ToString();
            // The connection is closed in finally whether or not the command succeeded. Errors
            // from Open or ExecuteNonQuery are only logged, so the caller cannot tell that the
            // table was not created.
            SqlConnection vConnection = new SqlConnection(vConnectionString);

            try
            {
                vConnection.Open();
                SqlCommand vCommand = new SqlCommand(vSb.ToString(), vConnection);
                // Gives the DDL up to 600 seconds instead of the default command timeout.
                vCommand.CommandTimeout = 600;
                vCommand.ExecuteNonQuery();
            }
            catch (Exception E)
            {
                Console.WriteLine("SmartUpdaterInfo: {0}", E.Message);
            }
            finally
            {
                vConnection.Close();
            }


        }

        public static void CreateSmartUpdaterTableToDB_AcSystemPriceChecker()
        {
            StringBuilder vSb = new StringBuilder();

            // Creates the version table only if it is missing. Version and build are stored as
            // text and keyed by AcSystemID, so there is one row per program name; VersionChecking
            // and GetSystemCurrentVersionWithBuildNumber read that row.
            vSb.AppendLine("IF not exists (select * from dbo.sysobjects where id = object_id(N'[dbo].[AcSystemPriceChecker]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)");
            vSb.AppendLine("BEGIN");
            vSb.AppendLine("CREATE TABLE [dbo].[AcSystemPriceChecker](");
            vSb.AppendLine("[AcSystemID] [nvarchar](40) NOT NULL,");
            vSb.AppendLine("[SystemVersion] [nvarchar](20) NOT NULL,");
            vSb.AppendLine("[SystemBuildNumber] [nvarchar](10) NOT NULL,");
            vSb.AppendLine("[EditDate] [datetime] NULL,");
            vSb.AppendLine("CONSTRAINT [PK_AcSystemPriceChecker] PRIMARY KEY CLUSTERED");
            vSb.AppendLine("(");
            vSb.AppendLine("[AcSystemID] ASC");
            vSb.AppendLine(")");
            vSb.AppendLine(") ON [PRIMARY]");
            vSb.AppendLine("END");

            IConfigurationRoot vConfiguration = new ConfigurationBuilder().AddJsonFile("appsettings.json").Build();
            String vConnectionString = vConfiguration.GetConnectionString("GalsaRo").ToString();
            SqlConnection vConnection = new SqlConnection(vConnectionString);

            try
            {
                vConnection.Open();
                SqlCommand vCommand = new SqlCommand(vSb.ToString(), vConnection);
                vCommand.CommandTimeout = 600;
                vCommand.ExecuteNonQuery();
            }
            catch (Exception E)
            {
                Console.WriteLine("SmartUpdaterInfo: {0}", E.Message);
            }
            finally
            {
                vConnection.Close();
            }
        }
        
        /// <summary>
        /// Insert Default AcSystemPriceChecker when no record existed
        /// </summary>
        public static void InsertDefaultRecord_AcSystemPriceChecker()
        {
            StringBuilder vSb = new StringBuilder();
            // Inserts only when the table has no rows at all, not when it lacks a row for this
            // program. The seeded row takes ProductVersion with build "0000". On a fresh database
            // the stored version is therefore "2023.1 Build 0000", and VersionChecking finds
            // 2023.1 equal and 0 < 3, which gives DatabaseNotUpdate, so the scripts get run.
            vSb.AppendLine("IF not exists (SELECT * FROM AcSystemPriceChecker)");
            vSb.AppendLine("BEGIN");
            vSb.AppendLine("INSERT INTO AcSystemPriceChecker(AcSystemID,SystemVersion,SystemBuildNumber,EditDate)");
            vSb.AppendLine("VALUES(@AcSystemID,@SystemVersion,@SystemBuildNumber,GETDATE())");
            vSb.AppendLine("END");

            IConfigurationRoot vConfiguration = new ConfigurationBuilder().AddJsonFile("appsettings.json").Build();
            String vConnectionString = vConfiguration.GetConnectionString("GalsaRo").ToString();
            SqlConnection vConnection = new SqlConnection(vConnectionString);

            try
            {
                vConnection.Open();
                SqlCommand vCommand = new SqlCommand(vSb.ToString(), vConnection);

                vCommand.Parameters.AddWithValue("AcSystemID", SmartUpdaterInfo.Instance().ProgramName);
                vCommand.Parameters.AddWithValue("SystemVersion", SmartUpdaterInfo.ProductVersion);
                // The fixed "0000" matches the build under which RegisterScript files the upgrade
                // script.
                vCommand.Parameters.AddWithValue("SystemBuildNumber", "0000");

                vCommand.CommandTimeout = 600;
                vCommand.ExecuteNonQuery();
            }
            catch (Exception E)
            {
                Console.WriteLine("SmartUpdaterInfo: {0}", E.Message);
            }
            finally
            {
                vConnection.Close();
            }
        }


        /// <summary>
        /// Returns the stored version as "Version Build Build" text, for example "2023.1 Build
        /// 0000". With no row for this program, it falls back to the application's own "2023.1
        /// Build 0003". If the query fails, the error is logged and the initial String.Empty is
        /// returned. RegisterScript and RunUpdateScript compare script keys against this text.
        /// </summary>
        private static String GetSystemCurrentVersionWithBuildNumber()
        {
            String vCurrentSystemVersion = String.Empty;

            IConfigurationRoot vConfiguration = new ConfigurationBuilder().AddJsonFile("appsettings.json").Build();
            String vConnectionString = vConfiguration.GetConnectionString("GalsaRo").ToString();
            SqlConnection vConnection = new SqlConnection(vConnectionString);

            try
            {
                vConnection.Open();
                SqlCommand vCommand = new SqlCommand("SELECT * FROM AcSystemPriceChecker WHERE AcSystemID=@AcSystemID", vConnection);
                vCommand.CommandTimeout = 600;
                vCommand.Parameters.AddWithValue("AcSystemID", SmartUpdaterInfo.Instance().ProgramName);

                DataTable dt = new DataTable();
                SqlDataAdapter da = new SqlDataAdapter(vCommand);
                da.Fill(dt);

                if (dt.Rows.Count > 0)
                {
                    // Only the first row is read; the primary key on AcSystemID allows at most one
                    // match.
                    vCurrentSystemVersion = String.Format("{0} Build {1}", dt.Rows[0]["SystemVersion"].ToString(), dt.Rows[0]["SystemBuildNumber"].ToString());
                }
                else
                    vCurrentSystemVersion = String.Format("{0} Build {1}", SmartUpdaterInfo.ProductVersion, SmartUpdaterInfo.ProductBuild);
            }
            catch (Exception E)
            {
                Console.WriteLine("SmartUpdaterInfo: {0}", E.Message);
            }
            finally
            {
                vConnection.Close();
            }

            return vCurrentSystemVersion;
        }

        /// <summary>
        /// Brings the script table in line with the scripts compiled into this build. The delete,
        /// the upgrade insert and the update insert are sent together in one batch. VersionChecking
        /// calls this on every check that finds a version row, and the conditional inserts keep
        /// repeated calls from adding rows twice.
        /// </summary>
        public static void RegisterScript()
        {
            String vCurrentVersion = GetSystemCurrentVersionWithBuildNumber();
            StringBuilder vSb = new StringBuilder();
            // Removes pending, error-free rows whose text key is above the database's current
            // version, so that a later insert can register them again under this build's file
            // names. Example: with the database at "2023.1 Build 0000", a pending row "2023.1
            // Build 0003" is greater and is deleted, then inserted again below. The row "2023.1
            // Build 0000" is not greater than itself and stays.
            vSb.AppendLine("DELETE AcSmartUpdaterPriceChecker WHERE ProductName = @ProductName AND IsScriptRun = 'N' AND IsScriptRunHasError = 'N' AND (ProductVersion + ' Build ' + ProductBuild) > @SystemCurrentVersionWithBuildNumber");
            vSb.AppendLine();
            // The existence check matches on version and build only, not ScriptSeq. A row that has
            // already run or failed for this key is kept as it is instead of being reset, and
            // ScriptSeq is always 1.
            vSb.AppendLine("IF NOT EXISTS (SELECT 1 FROM AcSmartUpdaterPriceChecker WHERE ProductName = @ProductName AND ProductVersion = @ProductVersion AND ProductBuild = @UpgradeBuild) BEGIN");
            vSb.AppendLine("INSERT INTO AcSmartUpdaterPriceChecker (ProductName, ProductVersion, ProductBuild, ScriptSeq, ScriptFileName, IsScriptRun, ScriptRunCount, IsScriptRunHasError, ScriptRunDate, ErrorLog)");
            vSb.AppendLine("VALUES (@ProductName, @ProductVersion, @UpgradeBuild, 1, @UpgradeScriptName, N'N',0, N'N', NULL, NULL)");
            vSb.AppendLine("END");
            vSb.AppendLine();
            vSb.AppendLine("IF NOT EXISTS (SELECT 1 FROM AcSmartUpdaterPriceChecker WHERE ProductName = @ProductName AND ProductVersion = @ProductVersion AND ProductBuild = @ProductBuild) BEGIN");
            vSb.AppendLine("INSERT INTO AcSmartUpdaterPriceChecker (ProductName, ProductVersion, ProductBuild, ScriptSeq, ScriptFileName, IsScriptRun, ScriptRunCount, IsScriptRunHasError, ScriptRunDate, ErrorLog)");
            vSb.AppendLine("VALUES (@ProductName, @ProductVersion, @ProductBuild, 1, @UpdateScriptName, N'N',0, N'N', NULL, NULL)");
            vSb.AppendLine("END");
            IConfigurationRoot vConfiguration = new ConfigurationBuilder().AddJsonFile("appsettings.json").Build();
            String vConnectionString = vConfiguration.GetConnectionString("GalsaRo").ToString();
            SqlConnection vConnection = new SqlConnection(vConnectionString);
            try
            {
                vConnection.Open();
                SqlCommand vCommand = new SqlCommand(vSb.ToString(), vConnection);
                vCommand.CommandTimeout = 600;
                vCommand.Parameters.AddWithValue("ProductName", SmartUpdaterInfo.Instance().ProgramName);
                // Carries the text from GetSystemCurrentVersionWithBuildNumber, so rows are
                // deleted by text comparison, not by number.
                vCommand.Parameters.AddWithValue("SystemCurrentVersionWithBuildNumber", vCurrentVersion);
                vCommand.Parameters.AddWithValue("ProductVersion", SmartUpdaterInfo.Instance().ProgramVersion);
                vCommand.Parameters.AddWithValue("UpgradeBuild", "0000");
                vCommand.Parameters.AddWithValue("UpgradeScriptName", SmartUpdaterInfo.UpgradeScriptName);
                vCommand.Parameters.AddWithValue("ProductBuild", SmartUpdaterInfo.Instance().ProgramBuildNo);
                vCommand.Parameters.AddWithValue("UpdateScriptName", SmartUpdaterInfo.UpdateScriptName);
                vCommand.ExecuteNonQuery();
            }
            catch (Exception E)
            {
                Console.WriteLine("SmartUpdaterInfo: {0}", E.Message);
            }
            finally
            {
                vConnection.Close();
            }
        }
        /// <summary>
        /// Returns a two-element array: [0] is a VersionStatus name, and [1] is the stored "Version
        /// Build Build" text or "Unknown". The table is first looked up in sys.objects, so a
        /// missing table gives VersionNotFound instead of a query error. If an exception is caught,
        /// both elements stay null, and that status equals none of the names VersionControl
        /// compares against.
        /// </summary>
        private static String[] VersionChecking()
        {
            String[] vVersionInfo = new String[2];

            IConfigurationRoot vConfiguration = new ConfigurationBuilder().AddJsonFile("appsettings.json").Build();
            String vConnectionString = vConfiguration.GetConnectionString("GalsaRo").ToString();
            SqlConnection vConnection = new SqlConnection(vConnectionString);
            try
            {
                vConnection.Open();

                SqlCommand vCommand = new SqlCommand("select 1 as rCount from sys.objects where name = 'AcSystemPriceChecker' and type_desc = 'USER_TABLE'", vConnection);
                vCommand.CommandTimeout = 600;

                DataTable vTable = new DataTable();
                SqlDataAdapter vDA = new SqlDataAdapter(vCommand);
                vDA.Fill(vTable);

                if (vTable.Rows.Count > 0)
                {
                    SqlCommand vCommand2 = new SqlCommand("Select * From AcSystemPriceChecker Where AcSystemID=@AcSystemID", vConnection);
                    vCommand2.Parameters.AddWithValue("AcSystemID", SmartUpdaterInfo.Instance().ProgramName);

                    DataTable vTable2 = new DataTable();
                    SqlDataAdapter vDA2 = new SqlDataAdapter(vCommand2);
                    vDA2.Fill(vTable2);

                    if (vTable2.Rows.Count > 0)
                    {
                        // Converts the stored text to numbers, so "0000" and "0" count as the same
                        // build. Text that does not parse throws here and is logged by the catch
                        // below.
                        Decimal vVersion = Convert.ToDecimal(vTable2.Rows[0]["SystemVersion"]);
                        Decimal vBuild = Convert.ToDecimal(vTable2.Rows[0]["SystemBuildNumber"]);

                        // Refreshes the script registrations each time a version row exists. The
                        // comparisons below do not depend on this call.
                        RegisterScript();

                        // Compares the version first, then the build. Against 2023.1 build 3:
                        // stored 2023.1/0000 or 2022.4/0009 gives DatabaseNotUpdate, stored
                        // 2023.1/0003 gives DatabaseAndApplicationMatch, and stored 2023.1/0005 or
                        // 2023.2/0000 falls to ApplicationNotUpdate. The | and & operators
                        // evaluate both sides, which only repeats the conversions.
                        if ((vVersion < Convert.ToDecimal(SmartUpdaterInfo.ProductVersion)) | ((vVersion == Convert.ToDecimal(SmartUpdaterInfo.ProductVersion)) & (vBuild < Convert.ToDecimal(SmartUpdaterInfo.ProductBuild))))
                            vVersionInfo[0] = SmartUpdaterInfo.VersionStatus.DatabaseNotUpdate.ToString();
                        else if ((vVersion == Convert.ToDecimal(SmartUpdaterInfo.ProductVersion)) & (vBuild == Convert.ToDecimal(SmartUpdaterInfo.ProductBuild)))
                            vVersionInfo[0] = SmartUpdaterInfo.VersionStatus.DatabaseAndApplicationMatch.ToString();
                        else if ((vVersion == Convert.ToDecimal(SmartUpdaterInfo.ProductVersion)) & (vBuild == Convert.ToDecimal(SmartUpdaterInfo.ProductBuild)))
                            vVersionInfo[0] = SmartUpdaterInfo.VersionStatus.DatabaseAndApplicationMatch.ToString();
                        else
                            vVersionInfo[0] = SmartUpdaterInfo.VersionStatus.ApplicationNotUpdate.ToString();

                        // Built from the raw column text, so the message keeps leading zeros even
                        // though the comparison used decimals.
                        vVersionInfo[1] = String.Format("{0} Build {1}", vTable2.Rows[0]["SystemVersion"].ToString(), vTable2.Rows[0]["SystemBuildNumber"].ToString());
                    }
                    else
                    {
                        vVersionInfo[0] = SmartUpdaterInfo.VersionStatus.VersionNotFound.ToString();
                        vVersionInfo[1] = "Unknown";
                    }
                }
                else
                {
                    vVersionInfo[0] = SmartUpdaterInfo.VersionStatus.VersionNotFound.ToString();
                    vVersionInfo[1] = "Unknown";
                }
            }
            catch (Exception E)
            {
                Console.WriteLine("SmartUpdaterInfo: {0}", E.Message);
            }
            finally
            {
                vConnection.Close();
            }

            return vVersionInfo;
        }


        /// <summary>
        /// Statuses travel between VersionChecking and VersionControl as their ToString names, so
        /// renaming a member changes the text both sides compare.
        /// </summary>
        public enum VersionStatus { DatabaseNotUpdate = 1, ApplicationNotUpdate = 2, DatabaseAndApplicationMatch = 3, VersionNotFound = 4 };


        /// <summary>
        /// Acts on the first status. For an older database it runs the scripts, for an older
        /// application it launches the updater and exits, and for a missing version it registers
        /// and runs the scripts. A refusal at any prompt exits. Any path that continues is checked
        /// again and must give DatabaseAndApplicationMatch. The scripts for the current version
        /// must also show as run without error, or the process exits. An exception from any step
        /// reaches the outer catch, which prints the message and exits.
        /// </summary>
        public static void VersionControl()
        {
            try
            {

                // Uses VersionChecking's status name. A match skips all three branches and goes
                // straight to the recheck.
                String[] vVersionInfo = VersionChecking();
                StringBuilder ss = new StringBuilder();
                if (vVersionInfo[0] == SmartUpdaterInfo.VersionStatus.DatabaseNotUpdate.ToString())
                {
                    StringBuilder vSb = ss;
                    vSb.AppendFormat("The login database is not updated.{0}{0}", Environment.NewLine);
                    vSb.AppendFormat("Database version: {0}{1}", vVersionInfo[1], Environment.NewLine);
                    vSb.AppendFormat("Application version: {0} Build {1}{2}{2}", SmartUpdaterInfo.ProductVersion, SmartUpdaterInfo.ProductBuild, Environment.NewLine);
                    vSb.AppendFormat("Do you want to perform database upgrade now?{0}{0}{0}", Environment.NewLine);
                    vSb.AppendLine("*WARNING*");
                    vSb.AppendLine("Please make sure all related product is compatible with the new database version, other product might encounter error if the database version is not compatible, user is also recommended to back up their database before performing database upgrade if user is unsure about the product compatibility.");

                    Console.WriteLine(ss.ToString());
                    Console.WriteLine("Database Not Updated");
                    Console.WriteLine("Do you want to run the update script? (Y/N)");
                    // ReadLine returns null once input is closed; Equals then throws, and the
                    // outer catch ends the program.
                    string ans = Console.ReadLine();
                    // Only "Y" or "y" runs the scripts; any other input, including "yes", counts
                    // as a refusal.
                    if (ans.Equals("Y", StringComparison.OrdinalIgnoreCase))
                    {
                        // RunUpdateScript writes only to the script table. The recheck below
                        // passes only if the scripts that ran have themselves raised the version
                        // row in AcSystemPriceChecker.
                        RunUpdateScript();
                    }
                    else
                    {
                        StringBuilder sss = ss;
                        sss.Clear();
                        sss.AppendFormat("Unable to login to database that is not match with the application version.{0}{0}", Environment.NewLine);
                        sss.AppendFormat("Database version: {0}{1}", vVersionInfo[1].ToString(), Environment.NewLine);
                        sss.AppendFormat("Application version: {0} Build {1}{2}{2}", SmartUpdaterInfo.ProductVersion, SmartUpdaterInfo.ProductBuild, Environment.NewLine);
                        sss.AppendLine("Please perform database upgrade.");

                        Console.WriteLine(ss.ToString(), "Database Not Updated");
                        // Exits with code 0 even though the user declined the upgrade.
                        Environment.Exit(0);
                        System.Diagnostics.Process.Start(new ProcessStartInfo
                        {
                            FileName = Path.ChangeExtension(System.Reflection.Assembly.GetEntryAssembly().Location, ".exe"),
                            UseShellExecute = true,
                        });
                    }
                }
                else if (vVersionInfo[0] == SmartUpdaterInfo.VersionStatus.ApplicationNotUpdate.ToString())
                {
                    StringBuilder sb = ss;
                    sb.Clear();
                    sb.AppendFormat("The application is not updated.{0}{0}", Environment.NewLine);
                    sb.AppendFormat("Database version: {0}{1}", vVersionInfo[1].ToString(), Environment.NewLine);
                    sb.AppendFormat("Application version: {0} Build {1}{2}{2}", SmartUpdaterInfo.ProductVersion, SmartUpdaterInfo.ProductBuild, Environment.NewLine);
                    sb.AppendLine("Do you want to perform system upgrade now?");

                    Console.WriteLine(ss.ToString());
                    Console.WriteLine("Application Not Updated");
                    Console.WriteLine("Do you want to update the application? (Y/N)");
                    string ans1 = Console.ReadLine();
                    if (ans1.Equals("Y", StringComparison.OrdinalIgnoreCase))
                    {
                        // Hands over to the external updater with this program's command line,
                        // then exits so the application does not keep running at the old version.
                        SmartUpdaterInfo.OpenSmartUpdater();
                        Environment.Exit(0);
                    }
                    else
                    {
                        Console.WriteLine("Unable to login to database that is not match with the application version.");
                        Console.WriteLine();
                        Console.WriteLine("Database version: " + vVersionInfo[1].ToString());
                        Console.WriteLine("Application version: " + SmartUpdaterInfo.ProductVersion + " Build" + SmartUpdaterInfo.ProductBuild);
                        Console.WriteLine();
                        Console.WriteLine("Please perform system upgrade.");
                        Environment.Exit(0);
                        return;
                    }
                }
                else if (vVersionInfo[0] == SmartUpdaterInfo.VersionStatus.VersionNotFound.ToString())
                {
                    // Composite formatting fills {0}, {1} and {2} with the stored version, which
                    // is "Unknown" on this path, and the application's version and build.
                    Console.WriteLine("The login database is not updated.\n\n " +
                        "Database version: {0}\n " +
                        "Application version: {1} Build{2} \n\n " +
                        "Do you want to perform database upgrade now? \n\n\n " +
                        "WARNING \n " +
                        "Please make sure all related product is compatible with the new database version, other product might encounter error if the database version is not compatible, user is also recommended to back up their database before performing database upgrade if user is unsure about the product compatibility.",
                        vVersionInfo[1].ToString(),
                        SmartUpdaterInfo.ProductVersion,
                        SmartUpdaterInfo.ProductBuild);
                    Console.Write("Enter 'Y' to perform database upgrade or any other key to exit: ");
                    String ans = Console.ReadLine();
                    if (ans.Equals("Y", StringComparison.OrdinalIgnoreCase))
                    {
                        // Registers explicitly because VersionChecking calls RegisterScript only
                        // when a version row exists. If the table is missing,
                        // GetSystemCurrentVersionWithBuildNumber logs its error, and the
                        // registration runs with its empty result.
                        RegisterScript();
                        RunUpdateScript();
                    }
                    else
                    {

                        Console.WriteLine("Unable to login to database that is not match with the application version.\n");
                        Console.WriteLine("Database version: " + vVersionInfo[1].ToString());
                        Console.WriteLine("Application version: " + SmartUpdaterInfo.ProductVersion + " Build" + SmartUpdaterInfo.ProductBuild + "\n");
                        Console.WriteLine("Please perform database upgrade.");
                        Environment.Exit(0);
                        System.Diagnostics.Process.Start(new ProcessStartInfo
                        {
                            FileName = Path.ChangeExtension(System.Reflection.Assembly.GetEntryAssembly().Location, ".exe"),
                            UseShellExecute = true,
                        });
                    }
                }

                // Runs for every path that did not exit, including a first match. It calls
                // VersionChecking again, which registers the scripts again when a row exists. A
                // null status from a failed check also differs from the match name.
                String[] vNewVersionInfo = VersionChecking();
                if (vNewVersionInfo[0] != SmartUpdaterInfo.VersionStatus.DatabaseAndApplicationMatch.ToString())
                {
                    Console.WriteLine("Unable to login to database that is not match with the application version.");
                    Console.WriteLine();
                    Console.WriteLine("Database version: " + vNewVersionInfo[1].ToString());
                    Console.WriteLine("Application version: " + SmartUpdaterInfo.ProductVersion + " Build" + SmartUpdaterInfo.ProductBuild);
                    Console.WriteLine();
                    Console.WriteLine("Please contact your system admin.");
                    Environment.Exit(0);
                    System.Diagnostics.Process.Start(new ProcessStartInfo
                    {
                        FileName = Path.ChangeExtension(System.Reflection.Assembly.GetEntryAssembly().Location, ".exe"),
                        UseShellExecute = true,
                    });
                    Environment.Exit(0);
                    return;
                }
                // After the version check passes, this confirms that both scripts of the current
                // version were recorded as run without error.
                IConfigurationRoot vConfiguration = new ConfigurationBuilder().AddJsonFile("appsettings.json").Build();
                String vConnectionString = vConfiguration.GetConnectionString("GalsaRo").ToString();
                SqlConnection vConnection = new SqlConnection(vConnectionString);
                try
                {
                    vConnection.Open();
                    // Selects this program's rows for the current version with build "0000", which
                    // is the upgrade script, or the current build, which is the update script. For
                    // 2023.1 build 0003 that means the two rows RegisterScript inserts. Rows for
                    // other versions are not checked.
                    SqlCommand vCommand = new SqlCommand("Select ProductVersion,ProductBuild,ScriptFileName,IsScriptRun,IsScriptRunHasError From AcSmartUpdaterPriceChecker Where ProductName = @ProductName And ProductVersion=@ProductVersion And ((ProductBuild = '0000') Or (ProductBuild = @ProductBuild) )", vConnection);
                    vCommand.CommandTimeout = 600;
                    vCommand.Parameters.AddWithValue("ProductVersion", SmartUpdaterInfo.ProductVersion);
                    vCommand.Parameters.AddWithValue("ProductBuild", SmartUpdaterInfo.ProductBuild);
                    vCommand.Parameters.AddWithValue("ProductName", SmartUpdaterInfo.Instance().ProgramName);
                    SqlDataAdapter vDA = new SqlDataAdapter(vCommand);
                    DataTable dt = new DataTable();
                    vDA.Fill(dt);

                    StringBuilder vSb = new StringBuilder();
                    foreach (DataRow dr in dt.Rows)
                    {
                        // A row that has not run produces the "not run" message, and the error
                        // flag is checked only for rows that have run. Either message for any row
                        // ends the program below.
                        if (dr["ProductBuild"].ToString() == "0000")
                        {
                            if (dr["IsScriptRun"].ToString() == "N")
                                vSb.AppendLine("The upgrade script \"" + dr["ScriptFileName"].ToString() + "\" is not run. Please make sure the upgrade script has run completely.");
                            else if (dr["IsScriptRunHasError"].ToString() == "Y")
                                vSb.AppendLine(dr["ScriptfileName"].ToString() + " consist of error. Please contact vendor.");
                        }
                        else
                        {
                            if (dr["IsScriptRun"].ToString() == "N")
                                vSb.AppendLine("The update script \"" + dr["ScriptFileName"].ToString() + "\" is not run. Please make sure the update script has run completely.");
                            else if (dr["IsScriptRunHasError"].ToString() == "Y")
                                vSb.AppendLine(dr["ScriptfileName"].ToString() + " consist of error. Please contact vendor.");
                        }
                    }

                    // Any collected message ends the program. An empty builder means both rows ran
                    // cleanly, or that no matching rows exist.
                    if (vSb.Length > 0)
                    {
                        Console.WriteLine(vSb.ToString(), "Error");
                        Environment.Exit(0);
                        System.Diagnostics.Process.Start(new ProcessStartInfo
                        {
                            FileName = Path.ChangeExtension(System.Reflection.Assembly.GetEntryAssembly().Location, ".exe"),
                            UseShellExecute = true,
                        });
                        Environment.Exit(0);
                        return;
                    }
                }
                catch (Exception)
                {
                    // The scripts could not be checked: the outer catch reports it and ends the
                    // program.
                    throw;
                }
                finally
                {
                    vConnection.Close();
                }
            }
            catch (Exception E)
            {
                Console.WriteLine(String.Format("Error checking compatible version.{0}{0}{1}", Environment.NewLine, E.Message) + Environment.NewLine + "Please make sure all related product is compatible.");
                Environment.Exit(0);
                System.Diagnostics.Process.Start(new ProcessStartInfo
                {
                    FileName = Path.ChangeExtension(System.Reflection.Assembly.GetEntryAssembly().Location, ".exe"),
                    UseShellExecute = true,
                });
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// Runs every pending script file for this program in key order on one connection and
        /// records each outcome in the script table. It stops at the first script that fails.
        /// Scripts whose file is missing are skipped without a record. Exceptions outside the
        /// per-batch try are logged, and the method returns normally.
        /// </summary>
        public static void RunUpdateScript()
        {
            StringBuilder vSb = new StringBuilder();
            vSb.AppendLine("SELECT ProductName, ProductVersion, ProductBuild, ScriptSeq, ScriptFileName ");
            vSb.AppendLine("FROM AcSmartUpdaterPriceChecker ");
            // A failed attempt adds 1 to ScriptRunCount and leaves IsScriptRun at 'N'. A failing
            // script is therefore picked again while its count is 0 to 3, which allows four
            // attempts. After the fourth failure the count is 4, and the row is no longer
            // selected.
            vSb.AppendLine("WHERE IsScriptRun='N' AND ScriptRunCount<=3 AND ProductName=@ProductName ");
            // Ordinal string comparison of "Version Build Build" text, not numeric. Example:
            // "2023.1 Build 0003" > "2023.1 Build 0000" because '3' > '0' at the last differing
            // character. It only orders correctly while versions keep the same width and builds
            // stay four digits. A script of the database's own version and build is still run.
            vSb.AppendLine("AND (ProductVersion + ' Build ' + ProductBuild) >= @SystemCurrentVersionWithBuildNumber ");
            // Orders by version text, then build text, so "0000" runs before "0003" within a
            // version. ScriptSeq orders several files of the same build.
            vSb.AppendLine("ORDER BY ProductVersion, ProductBuild, ScriptSeq");

            IConfigurationRoot vConfiguration = new ConfigurationBuilder().AddJsonFile("appsettings.json").Build();
            String vConnectionString = vConfiguration.GetConnectionString("GalsaRo").ToString();
            SqlConnection vConnection1 = new SqlConnection(vConnectionString);

            try
            {
                vConnection1.Open();
                SqlCommand vCommand1 = new SqlCommand(vSb.ToString(), vConnection1);
                vCommand1.CommandTimeout = 600;
                vCommand1.Parameters.AddWithValue("ProductName", SmartUpdaterInfo.Instance().ProgramName);
                // If the database has no version row, the helper returns the application's own
                // version, so only scripts at or above it are selected.
                vCommand1.Parameters.AddWithValue("SystemCurrentVersionWithBuildNumber", GetSystemCurrentVersionWithBuildNumber());
                DataTable vDtTest = new DataTable();
                SqlDataAdapter vDaTest = new SqlDataAdapter(vCommand1);
                vDaTest.Fill(vDtTest);

                vSb.Clear();
                // Finds the highest script that has already run without error, ordered as text.
                // Pending rows at or below it are skipped in the loop.
                vSb.AppendLine("SELECT TOP 1 ProductVersion+' Build '+ ProductBuild As rRecord ");
                vSb.AppendLine("FROM AcSmartUpdaterPriceChecker");
                vSb.AppendLine("WHERE IsScriptRun='Y' AND IsScriptRunHasError='N' AND ProductName=@ProductName ");
                vSb.AppendLine("ORDER BY ProductVersion DESC, ProductBuild DESC");

                SqlCommand vCommand2 = new SqlCommand(vSb.ToString(), vConnection1);
                vCommand2.CommandTimeout = 600;
                vCommand2.Parameters.AddWithValue("ProductName", SmartUpdaterInfo.Instance().ProgramName);
                DataTable vDtLatestScript = new DataTable();
                SqlDataAdapter vDaLastScript = new SqlDataAdapter(vCommand2);
                vDaLastScript.Fill(vDtLatestScript);

                foreach (DataRow vDr in vDtTest.Rows)
                {
                    String product_pkbuild = String.Empty;
                    String x = String.Empty;
                    String ScriptExecution = String.Empty;

                    if (vDtLatestScript.Rows.Count > 0)
                    {
                        product_pkbuild = String.Format("{0} Build {1}", vDr["ProductVersion"].ToString(), vDr["ProductBuild"].ToString());
                        // Case-insensitive ordinal comparison of the text keys. Example: with
                        // latest run "2023.1 Build 0003", a pending "2023.1 Build 0000" compares
                        // below it and is skipped. It stays 'N', and VersionControl later reports
                        // it as not run. With no successful run yet, nothing is skipped.
                        if (String.Compare(product_pkbuild, vDtLatestScript.Rows[0]["rRecord"].ToString(), StringComparison.OrdinalIgnoreCase) <= 0)
                        {
                            continue;
                        }
                    }

                    // Looks for the script file in the directory of ProgramPath, which is the
                    // entry executable's folder.
                    x = Path.GetDirectoryName(SmartUpdaterInfo.Instance().ProgramPath) + "\\" + vDr["ScriptFileName"].ToString();

                    // A missing file leaves the row unchanged and unreported here.
                    // VersionControl's later check reports the row as not run.
                    if (File.Exists(x))
                    {
                        // Splits the file on lines holding only GO, because GO is a batch
                        // separator for SQL tools and is not valid T-SQL for SqlCommand.
                        Regex r = new Regex(@"^GO\s*$", RegexOptions.IgnoreCase | RegexOptions.Multiline);
                        string[] s = r.Split(File.ReadAllText(x));
                        // i numbers the batch shown in the progress line, and j is the number of
                        // pieces from Split. Pieces of zero length are skipped but still counted.
                        int i = 1;
                        int j = s.Length;

                        Console.WriteLine("Please wait while system perform upgrading of database... [{0}/{1}]", i.ToString(), j.ToString());
                        foreach (String q in s)
                        {
                            Console.WriteLine("Please wait while system perform upgrading of database... [{0}/{1}]", i.ToString(), j.ToString());
                            if (q.ToString() != string.Empty)
                            {
                                try
                                {
                                    // Each batch runs as a separate command on the shared
                                    // connection. No transaction spans the file, so batches that
                                    // ran before a failure stay applied.
                                    SqlCommand cmdScript = new SqlCommand(q, vConnection1);
                                    cmdScript.CommandType = CommandType.Text;
                                    cmdScript.CommandTimeout = 600;
                                    cmdScript.ExecuteNonQuery();
                                }
                                catch (Exception ex)
                                {
                                    // Keeps the first error message and stops this file. The
                                    // remaining batches are not sent.
                                    ScriptExecution = ex.Message;
                                    break;
                                }
                            }
                            i++;
                        }
                        // ScriptExecution starts as String.Empty for each row and is set only in
                        // the catch, so an unchanged value means every batch succeeded.
                        if (ScriptExecution == string.Empty)
                        {
                            // Marks the row as run and clears ErrorLog. The WHERE clause uses all
                            // four key columns from the selected row, so only this script's row
                            // changes.
                            SqlCommand cmdUpdateEdi = new SqlCommand("UPDATE AcSmartUpdaterPriceChecker SET IsScriptRun=@IsScriptRun,ScriptRunCount=ScriptRunCount+1,IsScriptRunHasError=@IsScriptRunHasError,ScriptRunDate=GetDate(),ErrorLog='' WHERE ProductName=@ProductName AND ProductVersion = @ProductVersion AND ProductBuild=@ProductBuild AND ScriptSeq=@ScriptSeq", vConnection1);
                            cmdUpdateEdi.Parameters.AddWithValue("IsScriptRun", "Y");
                            cmdUpdateEdi.Parameters.AddWithValue("IsScriptRunHasError", "N");
                            cmdUpdateEdi.Parameters.AddWithValue("ProductName", vDr["ProductName"].ToString());
                            cmdUpdateEdi.Parameters.AddWithValue("ProductVersion", vDr["ProductVersion"].ToString());
                            cmdUpdateEdi.Parameters.AddWithValue("ProductBuild", vDr["ProductBuild"].ToString());
                            cmdUpdateEdi.Parameters.AddWithValue("ScriptSeq", vDr["ScriptSeq"].ToString());
                            cmdUpdateEdi.ExecuteNonQuery();
                        }
                        else
                        {
                            SqlCommand cmdUpdateEdi = new SqlCommand("UPDATE AcSmartUpdaterPriceChecker SET ScriptRunCount=ScriptRunCount+1,IsScriptRunHasError=@IsScriptRunHasError,ErrorLog=@ErrorLog,ScriptRunDate=GetDate() WHERE ProductName=@ProductName AND ProductVersion = @ProductVersion AND ProductBuild=@ProductBuild AND ScriptSeq=@ScriptSeq", vConnection1);
                            cmdUpdateEdi.Parameters.AddWithValue("IsScriptRunHasError", "Y");
                            // Cuts the message to fit the 4000-character ErrorLog column, so the
                            // UPDATE does not fail on an over-long value.
                            if (ScriptExecution.Length > 4000)
                                ScriptExecution = ScriptExecution.Substring(0, 4000);
                            cmdUpdateEdi.Parameters.AddWithValue("ErrorLog", ScriptExecution);
                            cmdUpdateEdi.Parameters.AddWithValue("ProductName", vDr["ProductName"].ToString());
                            cmdUpdateEdi.Parameters.AddWithValue("ProductVersion", vDr["ProductVersion"].ToString());
                            cmdUpdateEdi.Parameters.AddWithValue("ProductBuild", vDr["ProductBuild"].ToString());
                            cmdUpdateEdi.Parameters.AddWithValue("ScriptSeq", vDr["ScriptSeq"].ToString());
                            cmdUpdateEdi.ExecuteNonQuery();
                            // Stops the whole loop, so later scripts never run after a failed one.
                            // The failed script is picked again on the next call while its attempt
                            // count allows.
                            break;
                        }
                    }
                }
                // Printed whenever the loop finishes without an exception reaching the catch
                // below.
                Console.WriteLine("Updated succesfully");
            }
            catch (Exception E)
            {
                Console.WriteLine("SmartUpdaterInfo: {0}", E.Message);
            }
            finally
            {
                vConnection1.Close();
            }
        }

        #endregion
    }
}
