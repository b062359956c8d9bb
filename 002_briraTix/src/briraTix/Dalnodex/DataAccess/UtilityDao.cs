namespace briraTix.Dalnodex.DataAccess
{
    /// <summary>
    /// Reads what the database file says about itself.
    /// </summary>
    public class UtilityDao : BaseDAO
    {
        /// <summary>
        /// The version the file was made for, compared with EnvironmentVariables.DbVersion; null
        /// when the file holds none.
        /// </summary>
        public string getDBVersion()
        {
            string version = null;
            ReadData("SELECT version FROM db_version", () =>
            {
                if (dbReader.Read())
                {
                    version = Text("version");
                }
            });
            return version;
        }
    }
}
