/*
 * Checks that the database and this program are at the same version, and brings the database up to
 * date by running SQL script files. InitSystemTablesAndData creates two tables if they are
 * missing: AcSmartUpdaterPriceChecker tracks each script and AcSystemPriceChecker holds one
 * version row per program. InitSystemTablesAndData also seeds that version row. VersionControl
 * reads the row through VersionChecking, which also calls RegisterScript. Then it prompts on the
 * console to run RunUpdateScript or to start the external updater, and re-checks before letting
 * the program go on. The database helpers read appsettings.json and open their own connection on
 * every call, and write caught errors to the console instead of throwing.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using System.Diagnostics;
using SmartPriceChecker.Data;
using System.Data.Common;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;
using System.Reflection;

namespace SmartPriceChecker.SmartUpdater
{
    /// <summary>
    /// Combines a lazily created singleton, which supplies the program name, version, build and
    /// path, with static methods that do all of the database and process work.
    /// </summary>
    public class SmartUpdaterInfo
    {
        /// <summary>
        /// Set on the first call to Instance through the protected constructor, so this object's
        /// ProgramPath is the entry assembly's location; objects made with the public constructor
        /// are separate and have no path.
        /// </summary>
        private static SmartUpdaterInfo FInstance = null;

        /// <summary>
        /// Backing field for ProgramPath; RunUpdateScript looks for script files in this path's
        /// folder, and getProgramCommand passes it to the updater.
        /// </summary>
        private string FProgramPath;
        private IConfiguration _configuration;

        /// <summary>
        /// Keys of the semicolon-separated key=value pairs that getProgramCommand builds for the
        /// updater's command line.
        /// </summary>
        public const string ParamProgramName = "ProgramName",
                            ParamProgramVersion = "ProgramVersion",
                            ParamProgramBuildNo = "ProgramBuild",
                            ParamProgramPath = "ProgramPath",
                            ParamCoverYearVersion = "CoverYearVersion";

        /// <summary>
        /// Executable that OpenSmartUpdater starts with the getProgramCommand string as its
        /// arguments.
        /// </summary>
        public const string SmartUpdaterPath = @"C:\EldeNix\SmartUpdater\SmartUpdater.exe";
        // Command for internal debugging purpose
        public const string DEBUG_SmartUpdaterPath = @"E:\Working Directory\SmartUpdater\SmartUpdater\bin\Debug\SmartUpdater.exe";

        /// <summary>
        /// Display name of the product; the version and build constants below are what the code
        /// compares with the database.
        /// </summary>
        public const string ProductName = "DynaMod Price Checker";
        /// <summary>
        /// Application version compared with the database row; VersionChecking converts it with
        /// Convert.ToDecimal, so it must parse as a number, e.g. 2023.1.
        /// </summary>
        public const string ProductVersion = "2023.1";
        /// <summary>
        /// Application build; it also goes through Convert.ToDecimal, so "0000" compares as 0, and
        /// RegisterScript stores it as ProductBuild text.
        /// </summary>
        public const string ProductBuild = "0000";
        /// <summary>
        /// Version written to a freshly seeded row, split on " Build ": this text gives
        /// SystemVersion "2021.3" and SystemBuildNumber "0000", which VersionChecking finds lower
        /// than 2023.1 and reports as DatabaseNotUpdate.
        /// </summary>
        public const string DynaModCompatibleVersion = "2021.3 Build 0000";
        /// <summary>
        /// Script file name stored by RegisterScript and looked for beside the program by
        /// RunUpdateScript; at 48 characters it fits the nvarchar(50) ScriptFileName column.
        /// </summary>
        public const string UpdateScriptName = "DynaModPriceChecker_Upgrade_2023_1_Build0000.sql";
        /// <summary>
        /// Same text as UpdateScriptName, so both inserts in RegisterScript name the same file.
        /// </summary>
        public const string UpgradeScriptName = UpdateScriptName;

        /// <summary>
        /// VersionChecking returns these as names via ToString, and VersionControl compares those
        /// strings rather than enum values.
        /// </summary>
        public enum VersionStatus
        {
            /// <summary>
            /// Database row has an older version, or the same version with a lower build, than
            /// ProductVersion and ProductBuild.
            /// </summary>
            DatabaseNotUpdate = 1,
            /// <summary>
            /// Database row is newer than the application: a higher version, or the same version
            /// with a higher build.
            /// </summary>
            ApplicationNotUpdate = 2,
            /// <summary>
            /// Version and build both equal as decimals; this is the only status that lets
            /// VersionControl continue past its re-check.
            /// </summary>
            DatabaseAndApplicationMatch = 3,
            /// <summary>
            /// Either the version table or this program's row in it is missing; the database
            /// version is then reported as "Unknown".
            /// </summary>
            VersionNotFound = 4
        }

        /// <summary>
        /// Stores the configuration; ProgramPath stays null on objects made this way, because only
        /// the protected constructor sets it.
        /// </summary>
        public SmartUpdaterInfo(IConfiguration configuration)
        {
            this._configuration = configuration;
        }

        /// <summary>
        /// Fixed key written as AcSystemID in the version table and as ProductName in the script
        /// table, so every query here filters by it.
        /// </summary>
        public string ProgramName
        {
            get
            {
                return "DynaModPriceChecker";
            }
        }

        /// <summary>
        /// Returns the ProductVersion constant, so instance and static code read the same version.
        /// </summary>
        public string ProgramVersion
        {
            get
            {
                return ProductVersion;
            }
        }

        public string ProgramBuildNo
        {
            get
            {
                return ProductBuild;
            }
        }

        /// <summary>
        /// Holds the full path of the running program file; RunUpdateScript uses its directory part
        /// to locate scripts.
        /// </summary>
        public string ProgramPath
        {
            get
            {
                return this.FProgramPath;
            }
            set
            {
                this.FProgramPath = value;
            }
        }


        /// <summary>
        /// Reached only through Instance; it records the entry assembly's file path so that scripts
        /// are looked up beside the running program.
        /// </summary>
        protected SmartUpdaterInfo()
        {
            this.ProgramPath = Assembly.GetEntryAssembly().Location;
        }

        /// <summary>
        /// Lazily creates the shared object on first use and returns the same object on later
        /// calls.
        /// </summary>
        public static SmartUpdaterInfo Instance()
        {
            if (FInstance == null)
            {
                FInstance = new SmartUpdaterInfo();
            }
            return FInstance;
        }

        /// <summary>
        /// Example result with the current constants:
        /// ProgramName=&lt;name&gt;;ProgramVersion=2023.1;ProgramBuild=0000;ProgramPath=&lt;entry
        /// assembly path&gt;;CoverYearVersion=9999.
        /// </summary>
        public string getProgramCommand()
        {
            return String.Format("{0}={1};{2}={3};{4}={5};{6}={7};{8}={9}",
                     SmartUpdaterInfo.ParamProgramName, this.ProgramName,
                     SmartUpdaterInfo.ParamProgramVersion, this.ProgramVersion,
                     SmartUpdaterInfo.ParamProgramBuildNo, this.ProgramBuildNo,
                     SmartUpdaterInfo.ParamProgramPath, this.ProgramPath,
                     SmartUpdaterInfo.ParamCoverYearVersion, "9999"); //Pass 9999 for DynaMod
        }


        /// <summary>
        /// Kills every process with the updater's name and waits for each one to end, so that
        /// OpenSmartUpdater starts the updater only after no copy is running; exceptions from Kill
        /// are not caught here.
        /// </summary>
        public static void KillSmartUpdater()
        {
            Process[] runningSmartUpdater = Process.GetProcessesByName("SmartUpdater");
            foreach (Process p in runningSmartUpdater)
            {
                p.Kill();
                p.WaitForExit();
            }
        }

        /// <summary>
        /// Ends any running updater first, then starts a new one; an exception from Process.Start,
        /// such as a missing file, is written to the console and the method returns normally.
        /// </summary>
        public static void OpenSmartUpdater()
        {
            KillSmartUpdater();

            try
            {
                // The argument string comes from the singleton, so ProgramPath is the entry
                // assembly location.
                Process.Start(SmartUpdaterPath, SmartUpdaterInfo.Instance().getProgramCommand());
            }
            catch (Exception ex)
            {
                Console.WriteLine("SmartUpdater.exe Not Found", ex);
            }
        }


        /// <summary>
        /// The seed insert needs AcSystemPriceChecker to exist, so it must come after the table is
        /// created. Each step opens its own connection and catches its own errors, so one failing
        /// step does not stop the next.
        /// </summary>
        public static void InitSystemTablesAndData()
        {
            CreateSmartUpdaterTableToDB();
            // cater AcSmartUpdater Self-Register
            CreateSmartUpdaterTableToDB_AcSystemPriceChecker();
            InsertDefaultRecord_AcSystemPriceChecker();
        }


        /// <summary>
        /// Creates the script-tracking table only if no user table of that name exists, so repeated
        /// calls do nothing after the first.
        /// </summary>
        public static void CreateSmartUpdaterTableToDB()
        {
            StringBuilder _strSQL = new StringBuilder();
            // The whole CREATE runs inside IF ... BEGIN ... END as one batch, so the existence
            // check and the create are sent in a single command.
            _strSQL.AppendLine("IF not exists (select * from dbo.sysobjects where id = object_id(N'[dbo].[AcSmartUpdaterPriceChecker]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)");
            _strSQL.AppendLine("BEGIN");
            _strSQL.AppendLine("CREATE TABLE [dbo].[AcSmartUpdaterPriceChecker](");
            _strSQL.AppendLine("[ProductName] [nvarchar](50) NOT NULL,");
            _strSQL.AppendLine("[ProductVersion] [nvarchar](20) NOT NULL,");
            _strSQL.AppendLine("[ProductBuild] [nvarchar](10) NOT NULL,");
            // ScriptSeq is part of the primary key, so one version and build can hold several
            // ordered scripts; RegisterScript always inserts sequence 1.
            _strSQL.AppendLine("[ScriptSeq] [int] NOT NULL DEFAULT ((1)),");
            _strSQL.AppendLine("[ScriptFileName] [nvarchar](50) NOT NULL,");
            // One-character 'N'/'Y' flags; RunUpdateScript sets IsScriptRun to 'Y' only after
            // every piece of a script succeeds.
            _strSQL.AppendLine("[IsScriptRun] [nvarchar](1) NOT NULL DEFAULT (N'N'),");
            // Counts attempts; RunUpdateScript increments it on success and on failure, and it
            // stops picking a row once the count passes 3.
            _strSQL.AppendLine("[ScriptRunCount] [int] NOT NULL DEFAULT ((0)),");
            _strSQL.AppendLine("[IsScriptRunHasError] [nvarchar](1) NOT NULL DEFAULT (N'N'),");
            _strSQL.AppendLine("[ScriptRunDate] [datetime] NULL,");
            // RunUpdateScript truncates error text to 4000 characters so it fits this column.
            _strSQL.AppendLine("[ErrorLog] [nvarchar](4000) NULL,");
            // One row per product name, version, build and sequence; RegisterScript checks for an
            // existing version and build before it inserts.
            _strSQL.AppendLine("CONSTRAINT [PK_AcSmartUpdaterPriceChecker] PRIMARY KEY CLUSTERED");
            _strSQL.AppendLine("(");
            _strSQL.AppendLine("[ProductName] ASC,");
            _strSQL.AppendLine("[ProductVersion] ASC,");
            _strSQL.AppendLine("[ProductBuild] ASC,");
            _strSQL.AppendLine("[ScriptSeq] ASC");
            _strSQL.AppendLine(")");
            _strSQL.AppendLine(") ON [PRIMARY]");
            _strSQL.AppendLine("END");

            // The connection string is read again from appsettings.json on every call; a missing
            // file or connection string throws here, before the try, so it reaches the caller.
            IConfigurationRoot config = new ConfigurationBuilder().AddJsonFile("appsettings.json").Build();
            string connectionStr = config.GetConnectionString("DynaMod").ToString();

            using (SqlConnection conn = new SqlConnection(connectionStr))
            {
                try
                {
                    conn.Open();
                    SqlCommand cmd = new SqlCommand(_strSQL.ToString(), conn);
                    // Allows statements up to 600 seconds before the client times out.
                    cmd.CommandTimeout = 600;
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    // Errors are only written to the console; the method still returns normally,
                    // so callers cannot tell whether the table exists.
                    Console.WriteLine("SmartUpdaterInfo: {0}", ex.Message);
                }
                finally
                {

                    conn.Close();
                }
            }
        }



        /// <summary>
        /// Creating SmartUpdater required Tables to its Database
        /// </summary>
        public static void CreateSmartUpdaterTableToDB_AcSystemPriceChecker()
        {
            // Creates the version table only if it is missing; it holds one row per program, keyed
            // by AcSystemID.
            StringBuilder _strSQL = new StringBuilder();
            _strSQL.AppendLine("IF not exists (select * from dbo.sysobjects where id = object_id(N'[dbo].[AcSystemPriceChecker]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)");
            _strSQL.AppendLine("BEGIN");
            _strSQL.AppendLine("CREATE TABLE [dbo].[AcSystemPriceChecker](");
            // AcSystemID holds ProgramName; both VersionChecking and
            // GetSystemCurrentVersionWithBuildNumber look up the row by this key.
            _strSQL.AppendLine("[AcSystemID] [nvarchar](40) NOT NULL,");
            // Version and build are stored as text; VersionChecking converts them to decimal and
            // RegisterScript compares them as text, so both forms matter.
            _strSQL.AppendLine("[SystemVersion] [nvarchar](20) NOT NULL,");
            _strSQL.AppendLine("[SystemBuildNumber] [nvarchar](10) NOT NULL,");
            // Set to GETDATE() by the seed insert.
            _strSQL.AppendLine("[EditDate] [datetime] NULL,");
            _strSQL.AppendLine("CONSTRAINT [PK_AcSystemPriceChecker] PRIMARY KEY CLUSTERED");
            _strSQL.AppendLine("(");
            _strSQL.AppendLine("[AcSystemID] ASC");
            _strSQL.AppendLine(")");
            _strSQL.AppendLine(") ON [PRIMARY]");
            _strSQL.AppendLine("END");

            IConfigurationRoot config = new ConfigurationBuilder().AddJsonFile("appsettings.json").Build();
            string connectionStr = config.GetConnectionString("DynaMod").ToString();

            using (SqlConnection conn = new SqlConnection(connectionStr))
            {
                try
                {
                    conn.Open();
                    SqlCommand cmd = new SqlCommand(_strSQL.ToString(), conn);
                    cmd.CommandTimeout = 600;
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    Console.WriteLine("SmartUpdaterInfo: {0}", ex.Message);
                }
                finally
                {

                    conn.Close();
                }
            }
        }



        /// <summary>
        /// AcSystemPriceChecker table stored nothing, therefore need to insert default record to let SmartUpdater can detect the current version
        /// </summary>
        public static void InsertDefaultRecord_AcSystemPriceChecker()
        {

            StringBuilder _strSQL = new StringBuilder();
            // Seeds a row only when the table is completely empty. The seed is the compatible version
            // this program upgrades from, so a new database is first offered the upgrade.
            _strSQL.AppendLine("IF not exists (SELECT * FROM AcSystemPriceChecker)");
            _strSQL.AppendLine("BEGIN");
            // The insert and its empty-table check run in one batch with three parameters, so
            // running this method again adds nothing.
            _strSQL.AppendLine("INSERT INTO AcSystemPriceChecker(AcSystemID,SystemVersion,SystemBuildNumber,EditDate)");
            _strSQL.AppendLine("VALUES(@AcSystemID,@SystemVersion,@SystemBuildNumber,GETDATE())");
            _strSQL.AppendLine("END");

            IConfigurationRoot config = new ConfigurationBuilder().AddJsonFile("appsettings.json").Build();
            string connectionStr = config.GetConnectionString("DynaMod").ToString();

            using (SqlConnection conn = new SqlConnection(connectionStr))
            {
                try
                {
                    conn.Open();
                    SqlCommand cmd = new SqlCommand(_strSQL.ToString(), conn);

                    // Uses the same key that the version lookups filter on, so the seeded row is
                    // the one VersionChecking finds.
                    cmd.Parameters.AddWithValue("AcSystemID", SmartUpdaterInfo.Instance().ProgramName);
                    // String Split on " Build " puts the version before the separator in element
                    // 0; for the constant's text that is "2021.3".
                    cmd.Parameters.AddWithValue("SystemVersion", SmartUpdaterInfo.DynaModCompatibleVersion.Split(" Build ")[0]);
                    // Element 1 is the build after the separator, "0000"; if the constant lacked "
                    // Build ", this index would throw and the catch below would report it.
                    cmd.Parameters.AddWithValue("SystemBuildNumber", SmartUpdaterInfo.DynaModCompatibleVersion.Split(" Build ")[1]);

                    cmd.CommandTimeout = 600;
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    Console.WriteLine("SmartUpdaterInfo: {0}", ex.Message);
                }
                finally
                {

                    conn.Close();
                }
            }
        }


        /// <summary>
        /// Returns "version Build build" text for this program: from its row if there is one, or
        /// from this program's own constants if not, or string.Empty if the query throws.
        /// RegisterScript and RunUpdateScript compare this text with script rows as strings.
        /// </summary>
        private static string GetSystemCurrentVersionWithBuildNumber()
        {
            string currentVersion = string.Empty;

            IConfigurationRoot config = new ConfigurationBuilder().AddJsonFile("appsettings.json").Build();
            string connectionStr = config.GetConnectionString("DynaMod").ToString();

            using (SqlConnection conn = new SqlConnection(connectionStr))
            {
                try
                {
                    conn.Open();
                    // Parameterised lookup of this program's row by AcSystemID.
                    SqlCommand cmd = new SqlCommand("SELECT * FROM AcSystemPriceChecker WHERE AcSystemID=@AcSystemID", conn);
                    cmd.CommandTimeout = 600;
                    cmd.Parameters.AddWithValue("AcSystemID", SmartUpdaterInfo.Instance().ProgramName);

                    DataTable dt = new DataTable();
                    SqlDataAdapter da = new SqlDataAdapter(cmd);
                    da.Fill(dt);

                    if (dt.Rows.Count > 0)
                    {
                        // Example: a row with SystemVersion "2021.3" and SystemBuildNumber "0000"
                        // gives "2021.3 Build 0000"; only the first row is used.
                        currentVersion = String.Format("{0} Build {1}",
                                                    dt.Rows[0]["SystemVersion"].ToString(),
                                                    dt.Rows[0]["SystemBuildNumber"].ToString());
                    }
                    else
                    {
                        // With no row, the database is treated as already at this program's own
                        // version, e.g. "2023.1 Build 0000".
                        currentVersion = string.Format("{0} Build {1}", SmartUpdaterInfo.ProductVersion, SmartUpdaterInfo.ProductBuild);
                    }
                }
                catch (Exception ex)
                {
                    // On any error the message is printed and currentVersion stays string.Empty.
                    Console.WriteLine("SmartUpdaterInfo: {0}", ex.Message);
                }
                finally
                {
                    conn.Close();
                }
            }
            // Callers receive whichever value was set above; nothing is thrown from this method.
            return currentVersion;
        }

        /// <summary>
        /// Regisger the scripts require for updating database to SmartUpdater
        /// </summary>
        public static void RegisterScript()
        {
            // Builds a single batch of a delete and two conditional inserts that share one
            // parameter set, so all three statements run in one command on one connection.
            StringBuilder _strSQL = new StringBuilder();
            // Removes this program's script rows that are pending (not run, no error) and whose
            // "version Build build" text sorts above the database's current text. Example: current
            // "2021.3 Build 0000" and row "2023.1 Build 0000": the row sorts higher as text, so it
            // is deleted and then re-inserted below.
            _strSQL.AppendLine("DELETE AcSmartUpdaterPriceChecker WHERE ProductName = @ProductName AND IsScriptRun = 'N' AND IsScriptRunHasError = 'N' AND (ProductVersion + ' Build ' + ProductBuild) > @SystemCurrentVersionWithBuildNumber");
            _strSQL.AppendLine();

            // Inserts this version and build's script as sequence 1 with fresh flags unless a row
            // for that version and build already exists, whatever its state; run or failed rows
            // are therefore kept.
            _strSQL.AppendLine("IF NOT EXISTS (SELECT 1 FROM AcSmartUpdaterPriceChecker WHERE ProductName = @ProductName AND ProductVersion = @ProductVersion AND ProductBuild = @ProductBuild) BEGIN");
            _strSQL.AppendLine("INSERT INTO AcSmartUpdaterPriceChecker (ProductName, ProductVersion, ProductBuild, ScriptSeq, ScriptFileName, IsScriptRun, ScriptRunCount, IsScriptRunHasError, ScriptRunDate, ErrorLog)");
            _strSQL.AppendLine("VALUES (@ProductName, @ProductVersion, @ProductBuild, 1, @UpdateScriptName, N'N',0, N'N', NULL, NULL)");
            _strSQL.AppendLine("END");

            _strSQL.AppendLine();
            // Keyed on @ProgramBuildNo instead of @ProductBuild; with the current constants both
            // hold the same build, so this check finds the row that the first insert wrote and
            // adds nothing.
            _strSQL.AppendLine("IF NOT EXISTS (SELECT 1 FROM AcSmartUpdaterPriceChecker WHERE ProductName = @ProductName AND ProductVersion = @ProductVersion AND ProductBuild = @ProgramBuildNo) BEGIN");
            _strSQL.AppendLine("INSERT INTO AcSmartUpdaterPriceChecker (ProductName, ProductVersion, ProductBuild, ScriptSeq, ScriptFileName, IsScriptRun, ScriptRunCount, IsScriptRunHasError, ScriptRunDate, ErrorLog)");
            _strSQL.AppendLine("VALUES (@ProductName, @ProductVersion, @ProgramBuildNo, 1, @UpgradeScriptName, N'N',0, N'N', NULL, NULL)");

            _strSQL.AppendLine("END");

            // The current version is read on its own connection before this one opens; if that
            // read failed, the value passed to the delete is string.Empty.
            string systemCurrentVersionWithBuildNumber = GetSystemCurrentVersionWithBuildNumber();

            IConfigurationRoot config = new ConfigurationBuilder().AddJsonFile("appsettings.json").Build();
            string connectionStr = config.GetConnectionString("DynaMod").ToString();

            using (SqlConnection conn = new SqlConnection(connectionStr))
            {
                try
                {
                    conn.Open();
                    SqlCommand cmd = new SqlCommand(_strSQL.ToString(), conn);
                    cmd.CommandTimeout = 600;
                    // AddWithValue sends each string as nvarchar, matching the table's text
                    // columns.
                    cmd.Parameters.AddWithValue("ProductName", SmartUpdaterInfo.Instance().ProgramName);
                    cmd.Parameters.AddWithValue("SystemCurrentVersionWithBuildNumber", systemCurrentVersionWithBuildNumber);
                    cmd.Parameters.AddWithValue("ProductVersion", SmartUpdaterInfo.Instance().ProgramVersion);
                    cmd.Parameters.AddWithValue("ProductBuild", SmartUpdaterInfo.ProductBuild);
                    cmd.Parameters.AddWithValue("ProgramBuildNo", SmartUpdaterInfo.Instance().ProgramBuildNo);
                    cmd.Parameters.AddWithValue("UpdateScriptName", SmartUpdaterInfo.UpdateScriptName);
                    cmd.Parameters.AddWithValue("UpgradeScriptName", SmartUpdaterInfo.UpgradeScriptName);
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    Console.WriteLine("SmartUpdaterInfo: {0}", ex.Message);
                }
                finally
                {
                    conn.Close();
                }
            }
        }



        /// <summary>
        /// Version Checking
        /// </summary>
        private static string[] VersionChecking()
        {
            // Two-slot result: [0] is a VersionStatus name and [1] is the database version text or
            // "Unknown"; both stay null if an exception is caught.
            string[] versionInfo = new string[2];

            IConfigurationRoot config = new ConfigurationBuilder().AddJsonFile("appsettings.json").Build();
            string connectionStr = config.GetConnectionString("DynaMod").ToString();

            using (SqlConnection conn = new SqlConnection(connectionStr))
            {
                try
                {
                    conn.Open();
                    // Checks sys.objects first so that a missing table gives VersionNotFound
                    // instead of a query error.
                    SqlCommand cmd = new SqlCommand("select 1 as rCount from sys.objects where name = 'AcSystemPriceChecker' and type_desc = 'USER_TABLE'", conn);
                    cmd.CommandTimeout = 600;
                    DataTable dt = new DataTable();
                    SqlDataAdapter da = new SqlDataAdapter(cmd);
                    da.Fill(dt);

                    if (dt.Rows.Count > 0)
                    {
                        //Check Current Version
                        SqlCommand cmd1 = new SqlCommand("Select * From AcSystemPriceChecker Where AcSystemID=@AcSystemID", conn);
                        // Only the first row for this program's AcSystemID is used below.
                        cmd1.Parameters.AddWithValue("AcSystemID", SmartUpdaterInfo.Instance().ProgramName);
                        DataTable dt1 = new DataTable();
                        SqlDataAdapter da1 = new SqlDataAdapter(cmd1);
                        da1.Fill(dt1);

                        if (dt1.Rows.Count > 0)
                        {
                            // Text columns are converted to decimals: "2021.3" becomes 2021.3 and
                            // "0000" becomes 0. Non-numeric text throws, which the catch below
                            // handles, leaving the result null.
                            decimal DBSystemVersion = Convert.ToDecimal(dt1.Rows[0]["SystemVersion"]);
                            decimal DBSystemBuildNumber = Convert.ToDecimal(dt1.Rows[0]["SystemBuildNumber"]);

                            // Registration runs whenever this program's row exists, before the
                            // comparison and whatever its outcome, on its own connection.
                            SmartUpdaterInfo.RegisterScript();

                            // Numeric comparison: DB 2021.3 against app 2023.1 is lower, so the
                            // status is DatabaseNotUpdate. The same version with build 0 against a
                            // higher build also gives this status. As decimals, "2023.10" equals
                            // "2023.1".
                            if ((DBSystemVersion < Convert.ToDecimal(SmartUpdaterInfo.ProductVersion)) ||
                                (DBSystemVersion == Convert.ToDecimal(SmartUpdaterInfo.ProductVersion) && DBSystemBuildNumber < Convert.ToDecimal(SmartUpdaterInfo.ProductBuild)))
                            {
                                versionInfo[0] = SmartUpdaterInfo.VersionStatus.DatabaseNotUpdate.ToString();
                            }
                            else if (DBSystemVersion == Convert.ToDecimal(SmartUpdaterInfo.ProductVersion) &&
                                DBSystemBuildNumber == Convert.ToDecimal(SmartUpdaterInfo.ProductBuild))
                            {
                                // Equal version and equal build as decimals is the only match.
                                versionInfo[0] = SmartUpdaterInfo.VersionStatus.DatabaseAndApplicationMatch.ToString();
                            }
                            else
                            {
                                // Remaining cases: a higher database version, or the same version
                                // with a higher database build.
                                versionInfo[0] = SmartUpdaterInfo.VersionStatus.ApplicationNotUpdate.ToString();
                            }

                            // Reports the raw column text, not the decimals, so leading zeros such
                            // as "0000" are kept in messages.
                            versionInfo[1] = String.Format("{0} Build {1}",
                                                           dt1.Rows[0]["SystemVersion"].ToString(),
                                                           dt1.Rows[0]["SystemBuildNumber"].ToString());
                        }
                        else
                        {
                            // The table exists but has no row for this program.
                            versionInfo[0] = SmartUpdaterInfo.VersionStatus.VersionNotFound.ToString();
                            versionInfo[1] = "Unknown";
                        }
                    }
                    else
                    {
                        // The version table itself is missing.
                        versionInfo[0] = SmartUpdaterInfo.VersionStatus.VersionNotFound.ToString();
                        versionInfo[1] = "Unknown";
                    }
                }
                catch (Exception ex)
                {
                    // On error the message is printed and the array is returned with null slots.
                    Console.WriteLine("SmartUpdaterInfo: {0}", ex.Message);
                }
                finally
                {
                    conn.Close();
                }
            }
            return versionInfo;
        }

        /// <summary>
        /// VersionControl
        /// </summary>
        public static void VersionControl()
        {
            // Any exception below, including the one rethrown from the script check, goes to the
            // catch at the end, which prints it and ends the process.
            try
            {
                #region Check Database Version ###################################

                // First check; the branches below act on the status name, and a match falls
                // straight through to the re-check.
                string[] versionInfo = VersionChecking();
                StringBuilder sb = new StringBuilder();

                // The status is compared as a string, so it must be the enum name produced by
                // ToString in VersionChecking.
                if (versionInfo[0] == SmartUpdaterInfo.VersionStatus.DatabaseNotUpdate.ToString())
                {
                    sb.AppendFormat("The login database is not updated.{0}{0}", Environment.NewLine);
                    sb.AppendFormat("Database version: {0}{1}", versionInfo[1], Environment.NewLine);
                    sb.AppendFormat("Application version: {0} Build {1}{2}{2}", SmartUpdaterInfo.ProductVersion, SmartUpdaterInfo.ProductBuild, Environment.NewLine);
                    sb.AppendFormat("Do you want to perform database upgrade now?{0}{0}{0}", Environment.NewLine);
                    sb.AppendLine("*WARNING*");
                    sb.AppendLine("Please make sure all related product is compatible with the new database version, other product might encounter error if the database version is not compatible, user is also recommended to back up their database before performing database upgrade if user is unsure about the product compatibility.");

                    Console.WriteLine(sb.ToString());
                    Console.WriteLine("Database Not Updated");
                    Console.WriteLine("Do you want to run the update script? (Y/N)");
                    // Console.ReadLine returns null at end of input; Equals is then called on null
                    // and throws, and the outer catch handles it.
                    var _prompt = Console.ReadLine();

                    if (_prompt.Equals("Y", StringComparison.OrdinalIgnoreCase))
                    {
                        // After the scripts run, control falls through to the re-check below,
                        // which decides whether the program continues.
                        RunUpdateScript();
                    }
                    else
                    {
                        // The builder is cleared so that the refusal message replaces the prompt
                        // text.
                        sb.Clear();

                        sb.AppendFormat("Unable to login to database that is not match with the application version.{0}{0}", Environment.NewLine);
                        sb.AppendFormat("Database version: {0}{1}", versionInfo[1].ToString(), Environment.NewLine);
                        sb.AppendFormat("Application version: {0} Build {1}{2}{2}", SmartUpdaterInfo.ProductVersion, SmartUpdaterInfo.ProductBuild, Environment.NewLine);
                        sb.AppendLine("Please perform database upgrade.");
                        Console.WriteLine(sb.ToString(), "Database Not Updated");
                        // This process exits with code 0 and is not started again.
                        Environment.Exit(0);
                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo { FileName = Assembly.GetEntryAssembly().Location, UseShellExecute = true });
                        Environment.Exit(0); //auto shut down

                    }
                }
                else if (versionInfo[0] == SmartUpdaterInfo.VersionStatus.ApplicationNotUpdate.ToString())
                {
                    // Clears the builder before writing the message for a database that is newer
                    // than the application.
                    sb.Clear();

                    sb.AppendFormat("The application is not updated.{0}{0}", Environment.NewLine);
                    sb.AppendFormat("Database version: {0}{1}", versionInfo[1].ToString(), Environment.NewLine);
                    sb.AppendFormat("Application version: {0} Build {1}{2}{2}", SmartUpdaterInfo.ProductVersion, SmartUpdaterInfo.ProductBuild, Environment.NewLine);
                    sb.AppendLine("Do you want to perform system upgrade now?");

                    Console.WriteLine(sb.ToString());
                    Console.WriteLine("Application Not Updated");
                    Console.WriteLine("Do you want to update the application? (Y/N)");
                    var _prompt = Console.ReadLine();

                    if (_prompt.Equals("Y", StringComparison.OrdinalIgnoreCase))
                    {
                        // The external updater is started with this program's details, then this
                        // process ends with exit code 0.
                        OpenSmartUpdater();
                        Environment.Exit(0); //auto shutdown
                    }

                    else
                    {
                        // Declining the application update always ends the process; this branch
                        // has no path that continues.
                        Console.WriteLine("Unable to login to database that is not match with the application version.");
                        Console.WriteLine();
                        Console.WriteLine("Database version: " + versionInfo[1].ToString());
                        Console.WriteLine("Application version: " + SmartUpdaterInfo.ProductVersion + " Build" + SmartUpdaterInfo.ProductBuild);
                        Console.WriteLine();
                        Console.WriteLine("Please perform system upgrade.");
                        Environment.Exit(0); //auto shutdown
                    }
                }
                else if (versionInfo[0] == SmartUpdaterInfo.VersionStatus.VersionNotFound.ToString())
                {
                    // In this branch versionInfo[1] is "Unknown"; placeholders {1} and {2} take
                    // the application version and build.
                    Console.WriteLine("The login database is not updated.\n\n Database version: {0}\n Application version: {1} Build{2} \n\n Do you want to perform database upgrade now? \n\n\n WARNING \n Please make sure all related product is compatible with the new database version, other product might encounter error if the database version is not compatible, user is also recommended to back up their database before performing database upgrade if user is unsure about the product compatibility.",
                        versionInfo[1].ToString(),
                        SmartUpdaterInfo.ProductVersion,
                        SmartUpdaterInfo.ProductBuild);
                    Console.Write("Enter 'Y' to perform database upgrade or any other key to exit: ");
                    var _prompt = Console.ReadLine();

                    if (_prompt.Equals("Y", StringComparison.OrdinalIgnoreCase))
                    {
                        // VersionChecking registers scripts only when this program's version row
                        // exists, so registration is done here before running scripts.
                        RegisterScript();
                        RunUpdateScript();
                    }
                    else
                    {

                        // Declining the upgrade prints the mismatch and ends the process.
                        Console.WriteLine("Unable to login to database that is not match with the application version.\n");
                        Console.WriteLine("Database version: " + versionInfo[1].ToString());
                        Console.WriteLine("Application version: " + SmartUpdaterInfo.ProductVersion + " Build" + SmartUpdaterInfo.ProductBuild + "\n");
                        Console.WriteLine("Please perform database upgrade.");
                        Environment.Exit(0);
                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo { FileName = Assembly.GetEntryAssembly().Location, UseShellExecute = true });
                        Environment.Exit(0); //auto shutdown
                    }
                }

                #endregion

                #region Verify complete upgrade ###################################

                // Re-reads the version after any upgrade path; anything except
                // DatabaseAndApplicationMatch ends the process. Note that VersionChecking calls
                // RegisterScript again here.
                var newVersionInfo = VersionChecking();
                if (newVersionInfo[0] != SmartUpdaterInfo.VersionStatus.DatabaseAndApplicationMatch.ToString())
                {
                    // Reached when the upgrade did not bring the database to this program's
                    // version, or when the check itself failed and returned null slots.
                    Console.WriteLine("Unable to login to database that is not match with the application version.");
                    Console.WriteLine();
                    Console.WriteLine("Database version: " + newVersionInfo[1].ToString());
                    Console.WriteLine("Application version: " + SmartUpdaterInfo.ProductVersion + " Build" + SmartUpdaterInfo.ProductBuild);
                    Console.WriteLine();
                    Console.WriteLine("Please contact your system admin.");
                    Environment.Exit(0); //auto shutdown
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo { FileName = Assembly.GetEntryAssembly().Location, UseShellExecute = true });
                    Environment.Exit(0);
                    return;
                }
                #endregion


                #region Check whether SQL File executed done #################
                // Even when the versions match, the program continues only if this version's
                // scripts ran without errors.
                IConfigurationRoot config = new ConfigurationBuilder().AddJsonFile("appsettings.json").Build();
                string connectionStr = config.GetConnectionString("DynaMod").ToString();

                using (SqlConnection Conn = new SqlConnection(connectionStr))
                {
                    try
                    {
                        Conn.Open();
                        // Selects this program's rows for the current version whose build is
                        // '0000' or the current build; with ProductBuild "0000" both conditions
                        // pick the same rows.
                        SqlCommand cmdc = new SqlCommand("Select ProductVersion,ProductBuild,ScriptFileName,IsScriptRun,IsScriptRunHasError " +
                                                            "From AcSmartUpdaterPriceChecker " +
                                                            "Where ProductName = @ProductName And ProductVersion=@ProductVersion " +
                                                            "And ((ProductBuild = '0000') Or (ProductBuild = @ProductBuild) )", Conn);
                        cmdc.CommandTimeout = 600;
                        cmdc.Parameters.AddWithValue("ProductVersion", SmartUpdaterInfo.ProductVersion);
                        cmdc.Parameters.AddWithValue("ProductBuild", SmartUpdaterInfo.ProductBuild);
                        cmdc.Parameters.AddWithValue("ProductName", SmartUpdaterInfo.Instance().ProgramName);

                        SqlDataAdapter dac = new SqlDataAdapter(cmdc);
                        DataTable dtc = new DataTable();
                        dac.Fill(dtc);

                        StringBuilder sbc = new StringBuilder();

                        // Each row adds at most one message: a script that has not run is reported
                        // before any error flag is checked.
                        foreach (DataRow dr in dtc.Rows)
                        {
                            // The row for the current build is reported as an upgrade script;
                            // other rows, e.g. build '0000' when the current build differs, are
                            // reported as update scripts.
                            if (dr["ProductBuild"].ToString() == SmartUpdaterInfo.ProductBuild)
                            {
                                if (dr["IsScriptRun"].ToString() == "N")
                                {
                                    sbc.AppendLine("The upgrade script \"" + dr["ScriptFileName"].ToString() + "\" is not run. Please make sure the upgrade script has run completely.");
                                }
                                else if (dr["IsScriptRunHasError"].ToString() == "Y")
                                {
                                    sbc.AppendLine(dr["ScriptfileName"].ToString() + " consist of error. Please contact vendor.");
                                }
                            }
                            else if (dr["IsScriptRun"].ToString() == "N")
                            {
                                sbc.AppendLine("The update script \"" + dr["ScriptFileName"].ToString() + "\" is not run. Please make sure the update script has run completely.");
                            }
                            else if (dr["IsScriptRunHasError"].ToString() == "Y")
                            {
                                sbc.AppendLine(dr["ScriptfileName"].ToString() + " consist of error. Please contact vendor.");
                            }
                        }
                        // Any message at all ends the process, so one failed or pending script
                        // blocks startup.
                        if (sbc.Length > 0)
                        {
                            Console.WriteLine(sbc.ToString(), "Error");
                            Environment.Exit(0); //auto shutdown
                            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo { FileName = Assembly.GetEntryAssembly().Location, UseShellExecute = true });
                            Environment.Exit(0);
                            return;
                        }
                    }
                    catch (Exception)
                    {
                        // The scripts could not be checked: the outer catch reports it and ends
                        // the program.
                        throw;
                    }
                    finally
                    {
                        // Closes the connection on both the normal path and the rethrow path.
                        Conn.Close();
                    }
                }
                #endregion

            }
            catch (Exception ex)
            {
                // Prints the exception message with a compatibility notice, then ends the process
                // with exit code 0.
                Console.WriteLine(string.Format("Error checking compatible version.{0}{0}{1}", Environment.NewLine, ex.Message) + Environment.NewLine + "Please make sure all related product is compatible.");
                Environment.Exit(0); //auto shutdown
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo { FileName = Assembly.GetEntryAssembly().Location, UseShellExecute = true });
                Environment.Exit(0);
            }
        }

        public static void RunUpdateScript()
        {
            // Picks this program's pending scripts that have been attempted at most 3 times and
            // whose version text sorts above the database's current version text. The ORDER BY
            // runs lower versions, builds and sequences first.
            StringBuilder _strSQL = new StringBuilder();
            _strSQL.AppendLine("SELECT ProductName, ProductVersion, ProductBuild, ScriptSeq, ScriptFileName ");
            _strSQL.AppendLine("FROM AcSmartUpdaterPriceChecker ");
            // Rows are picked while ScriptRunCount is 0 through 3, so a script that keeps failing
            // gets four attempts across calls before it stops being picked.
            _strSQL.AppendLine("WHERE IsScriptRun='N' AND ScriptRunCount<=3 AND ProductName=@ProductName ");
            // Text comparison, e.g. "2023.1 Build 0000" > "2021.3 Build 0000" because '3' sorts
            // above '1' at the fourth character.
            _strSQL.AppendLine("AND (ProductVersion + ' Build ' + ProductBuild) > @SystemCurrentVersionWithBuildNumber ");
            _strSQL.AppendLine("ORDER BY ProductVersion, ProductBuild, ScriptSeq");

            IConfigurationRoot config = new ConfigurationBuilder().AddJsonFile("appsettings.json").Build();
            string connectionStr = config.GetConnectionString("DynaMod").ToString();

            using (SqlConnection conn = new SqlConnection(connectionStr))
            {
                try
                {
                    conn.Open();
                    SqlCommand cmd = new SqlCommand(_strSQL.ToString(), conn);
                    cmd.CommandTimeout = 600;
                    cmd.Parameters.AddWithValue("ProductName", SmartUpdaterInfo.Instance().ProgramName);
                    // The current version is read on a second, separate connection while this one
                    // is open.
                    cmd.Parameters.AddWithValue("SystemCurrentVersionWithBuildNumber", GetSystemCurrentVersionWithBuildNumber());

                    DataTable dataTable = new DataTable();
                    SqlDataAdapter dataAdapter = new SqlDataAdapter(cmd);

                    dataAdapter.Fill(dataTable);

                    StringBuilder sb = new StringBuilder();
                    // Finds the highest version and build text among scripts that ran without
                    // error; script rows at or below it are skipped in the loop.
                    sb.AppendLine("SELECT TOP 1 ProductVersion+' Build '+ ProductBuild As rRecord ");
                    sb.AppendLine("FROM AcSmartUpdaterPriceChecker");
                    sb.AppendLine("WHERE IsScriptRun='Y' AND IsScriptRunHasError='N' AND ProductName=@ProductName ");
                    sb.AppendLine("ORDER BY ProductVersion DESC, ProductBuild DESC");

                    SqlCommand cmd2 = new SqlCommand(sb.ToString(), conn);
                    cmd2.CommandTimeout = 600;
                    cmd2.Parameters.AddWithValue("ProductName", SmartUpdaterInfo.Instance().ProgramName);
                    DataTable dataTable2 = new DataTable();
                    SqlDataAdapter dataAdapter2 = new SqlDataAdapter(cmd2);
                    dataAdapter2.Fill(dataTable2);

                    // Works through the pending scripts in version order; the first failing script
                    // stops the loop, so later scripts wait for another call.
                    foreach (DataRow dataRow in dataTable.Rows)
                    {
                        // By Compare Database Version
                        if (dataTable2.Rows.Count > 0)
                        {
                            string _productVersion = String.Format("{0} Build {1}", dataRow["ProductVersion"].ToString(), dataRow["ProductBuild"].ToString());
                            // Ordinal, case-insensitive text comparison: a row "2023.1 Build 0000"
                            // against a last success "2023.1 Build 0000" gives 0, so that row is
                            // skipped.
                            if (String.Compare(_productVersion, dataTable2.Rows[0]["rRecord"].ToString(), StringComparison.OrdinalIgnoreCase) <= 0)
                            {
                                continue;
                            }
                        }

                        // Scripts are read from the program's own folder; a missing file is
                        // skipped without changing the row, so it stays pending with the same run
                        // count.
                        string sqlPath = Path.Combine(Path.GetDirectoryName(SmartUpdaterInfo.Instance().ProgramPath), dataRow["ScriptFileName"].ToString());
                        if (File.Exists(sqlPath))
                        {
                            // GO is a batch separator understood by SQL tools, not by the server,
                            // so the file is split at every line that holds only GO (any case).
                            // Each piece is sent as its own command. The GO text itself is
                            // dropped.
                            Regex regex = new Regex(@"^GO\s*$", RegexOptions.IgnoreCase | RegexOptions.Multiline);
                            // The whole file is read into memory and split before any piece runs.
                            string[] sqlStatments = regex.Split(File.ReadAllText(sqlPath));

                            string execErrMsg = string.Empty;

                            // Progress counter shown as [current/total], where the total is the
                            // number of split pieces, including any that are empty.
                            int processNo = 1;
                            int totalProcess = sqlStatments.Length;

                            Console.WriteLine("Please wait while system perform upgrading of database... [{0}/{1}]", processNo, totalProcess);

                            foreach (string sql in sqlStatments)
                            {
                                Console.WriteLine("Please wait while system perform upgrading of database... [{0}/{1}]", processNo, totalProcess);

                                // Only pieces with no characters at all are skipped; the counter
                                // still advances for them.
                                if (sql != string.Empty)
                                {
                                    try
                                    {
                                        SqlCommand sqlCmd = new SqlCommand(sql, conn);
                                        sqlCmd.CommandType = CommandType.Text;
                                        sqlCmd.CommandTimeout = 600;
                                        sqlCmd.ExecuteNonQuery();
                                    }
                                    catch (Exception ex)
                                    {
                                        // The first failing piece stops this file, and its message
                                        // is kept for ErrorLog; pieces that already ran are not
                                        // undone by this code.
                                        execErrMsg = ex.Message;
                                        break;
                                    }
                                }

                                processNo++;
                            }

                            // Success marks the row as run with no error, adds one to the count,
                            // stamps the date and clears ErrorLog.
                            if (execErrMsg == string.Empty)
                            {
                                SqlCommand cmd1 = new SqlCommand("UPDATE AcSmartUpdaterPriceChecker SET IsScriptRun=@IsScriptRun,ScriptRunCount=ScriptRunCount+1,IsScriptRunHasError=@IsScriptRunHasError,ScriptRunDate=GetDate(),ErrorLog='' WHERE ProductName=@ProductName AND ProductVersion = @ProductVersion AND ProductBuild=@ProductBuild AND ScriptSeq=@ScriptSeq", conn);
                                cmd1.Parameters.AddWithValue("IsScriptRun", "Y");
                                cmd1.Parameters.AddWithValue("IsScriptRunHasError", "N");
                                cmd1.Parameters.AddWithValue("ProductName", dataRow["ProductName"].ToString());
                                cmd1.Parameters.AddWithValue("ProductVersion", dataRow["ProductVersion"].ToString());
                                cmd1.Parameters.AddWithValue("ProductBuild", dataRow["ProductBuild"].ToString());
                                // Values come from the selected row, so the update touches exactly
                                // that row by its full primary key.
                                cmd1.Parameters.AddWithValue("ScriptSeq", dataRow["ScriptSeq"].ToString());
                                cmd1.ExecuteNonQuery();
                            }
                            else
                            {
                                // Failure leaves IsScriptRun as 'N', so the row can be picked
                                // again until its count passes 3. The count, the error flag, the
                                // message and the date are all recorded.
                                SqlCommand cmd3 = new SqlCommand("UPDATE AcSmartUpdaterPriceChecker SET ScriptRunCount=ScriptRunCount+1,IsScriptRunHasError=@IsScriptRunHasError,ErrorLog=@ErrorLog,ScriptRunDate=GetDate() WHERE ProductName=@ProductName AND ProductVersion = @ProductVersion AND ProductBuild=@ProductBuild AND ScriptSeq=@ScriptSeq", conn);
                                cmd3.Parameters.AddWithValue("IsScriptRunHasError", "Y");

                                // Keeps the message within the nvarchar(4000) ErrorLog column.
                                if (execErrMsg.Length > 4000)
                                {
                                    execErrMsg = execErrMsg.Substring(0, 4000);
                                }

                                cmd3.Parameters.AddWithValue("ErrorLog", execErrMsg);
                                cmd3.Parameters.AddWithValue("ProductName", dataRow["ProductName"].ToString());
                                cmd3.Parameters.AddWithValue("ProductVersion", dataRow["ProductVersion"].ToString());
                                cmd3.Parameters.AddWithValue("ProductBuild", dataRow["ProductBuild"].ToString());
                                cmd3.Parameters.AddWithValue("ScriptSeq", dataRow["ScriptSeq"].ToString());
                                cmd3.ExecuteNonQuery();
                                // Stops the whole run after a failed script, so later versions'
                                // scripts are not attempted on this call.
                                break;
                            }
                        }
                    }
                    // Printed whenever the loop ends without an exception, even if a script
                    // failed, a file was missing or nothing was selected.
                    Console.WriteLine("Updated succesfully");
                }
                catch (Exception ex)
                {
                    // Query or update errors are printed and the method returns normally;
                    // VersionControl's re-check then decides the outcome.
                    Console.WriteLine("SmartUpdaterInfo: {0}", ex.Message);
                }
                finally
                {
                    conn.Close();
                }
            }
        }
    }
}
