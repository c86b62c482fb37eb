/*
 * Holds the current user as a single shared instance and keeps its fields in step with the User
 * table of the SQLite database. Each write method opens its own connection and runs one
 * parameterised statement. It copies the new values into the instance only when at least one row
 * was affected, and returns that as a bool. Exceptions are written to the console and yield false.
 * UpdateUserFromDB reads the table back into the instance.
 */
using Android.Util;
using Mono.Data.Sqlite;
using System;

namespace DAL_Play4TheGAME
{
    public class User
    {
        #region Singleton

        private static object syncLock = new object();
        private static User _User;
        /// <summary>
        /// The private constructor means GetMyInstance is the only way to obtain a User, so _User
        /// and this refer to the same object.
        /// </summary>
        private User() { }

        public static User GetMyInstance()
        {
            if (_User == null)
            {
                lock (syncLock)
                {
                    if (_User == null)
                        _User = new User();
                }
            }
            return _User;
        }

        #endregion

        #region DataMembers

        public String ID { get; set; }
        public String Name { get; set; }
        public int Score { get; set; }
        public int Rank { get; set; }
        /// <summary>
        /// Zero stands for no favourite team, both after InsertUser and when the column is null.
        /// </summary>
        public int FavTeamID { get; set; }

        #endregion

        #region DBManagement

        /// <summary>
        /// Returns true when the insert adds a row; an insert that throws is caught, logged and
        /// returns false with the fields untouched.
        /// </summary>
        public bool InsertUser(string iD, string name)
        {
            bool result = false;
            DBConnection dbConnection = new DBConnection();
            int intResult = 0;
            try
            {
                dbConnection._Connection.Open();

                if (dbConnection._Connection.State == System.Data.ConnectionState.Open)
                {
                    Mono.Data.Sqlite.SqliteCommand command = dbConnection._Connection.CreateCommand();
                    command.CommandText = "INSERT INTO User([UserID], [Name]) VALUES($UserID, $Name);";
                    // Values go in as parameters, so quotes in a name cannot break the statement.
                    command.Parameters.AddWithValue("$UserID", iD);
                    command.Parameters.AddWithValue("$Name", name);
                    intResult = command.ExecuteNonQuery();
                    if (intResult > 0)
                    {
                        result = true;
                        this.ID = iD;
                        this.Name = name;
                        // Score and Rank are not reset here and keep whatever the instance held
                        // before.
                        this.FavTeamID = 0;
                    }
                }
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc.StackTrace);
                Console.WriteLine(exc.Message);
            }
            if (dbConnection._Connection != null && dbConnection._Connection.State == System.Data.ConnectionState.Open)
                dbConnection._Connection.Close();
            return result;
        }

        /// <summary>
        /// Writes score and rank for the row with this UserID; if no row matches, ExecuteNonQuery
        /// returns 0 and the instance keeps its old values.
        /// </summary>
        public bool UpdateScore(string iD, int score, int rank)
        {
            bool result = false;
            DBConnection dbConnection = new DBConnection();
            try
            {
                dbConnection._Connection.Open();

                if (dbConnection._Connection.State == System.Data.ConnectionState.Open)
                {
                    Mono.Data.Sqlite.SqliteCommand command = dbConnection._Connection.CreateCommand();
                    command.CommandText = "UPDATE [User] SET [Score]= $Score , [Rank]=$Rank Where [UserID]=$UserID";
                    command.Parameters.AddWithValue("$Score", score);
                    command.Parameters.AddWithValue("$Rank", rank);
                    command.Parameters.AddWithValue("$UserID", iD);
                    int intResult = command.ExecuteNonQuery();
                    if (intResult > 0)
                    {
                        result = true;
                        this.Score = score;
                        this.Rank = rank;
                    }
                }
            }
            catch (Exception exc)
            {

                Console.WriteLine("Exception:" + exc.Message);
            }
            if (dbConnection._Connection != null && dbConnection._Connection.State == System.Data.ConnectionState.Open)
                dbConnection._Connection.Close();
            return result;
        }

        /// <summary>
        /// Same pattern as UpdateScore for the FavouriteTeam column; the ID is not checked against
        /// the teams list.
        /// </summary>
        public bool UpdateFavTeamId(string iD, int teamId)
        {
            bool result = false;
            DBConnection dbConnection = new DBConnection();
            try
            {
                dbConnection._Connection.Open();

                if (dbConnection._Connection.State == System.Data.ConnectionState.Open)
                {
                    Mono.Data.Sqlite.SqliteCommand command = dbConnection._Connection.CreateCommand();
                    command.CommandText = "UPDATE [User] SET [FavouriteTeam]= $FavouriteTeam Where [UserID]=$UserID";
                    command.Parameters.AddWithValue("$FavouriteTeam", teamId);
                    command.Parameters.AddWithValue("$UserID", iD);
                    int intResult = command.ExecuteNonQuery();
                    if (intResult > 0)
                    {
                        this.FavTeamID = teamId;
                        result = true;
                    }
                }

            }
            catch (Exception exc)
            {
                Console.WriteLine("Exception:" + exc.Message);
            }
            if (dbConnection._Connection != null && dbConnection._Connection.State == System.Data.ConnectionState.Open)
                dbConnection._Connection.Close();
            return result;
        }
        /// <summary>
        /// Returns true only if at least one row was read; with no rows or a missing database file,
        /// the instance is left unchanged and false is returned.
        /// </summary>
        public bool UpdateUserFromDB()
        {
            bool result = false;
            DBConnection dbConnection = new DBConnection();
            try
            {
                dbConnection._Connection.Open();

                if (dbConnection._Connection.State == System.Data.ConnectionState.Open)
                {
                    Mono.Data.Sqlite.SqliteCommand command = dbConnection._Connection.CreateCommand();
                    command.CommandText = "SELECT * FROM User;";
                    Mono.Data.Sqlite.SqliteDataReader reader = command.ExecuteReader();
                    if (reader.HasRows)
                    {
                        // Every row is copied in turn, so with several rows the fields end up
                        // holding the last one read.
                        while (reader.Read())
                        {
                            _User.ID = reader["UserID"].ToString();
                            _User.Name = reader["Name"].ToString();
                            // Null columns become 0, so a row with no Rank yet reads back as Rank
                            // 0 instead of making Convert.ToInt32 throw on DBNull.
                            _User.Rank = (reader["Rank"] != DBNull.Value) ? Convert.ToInt32(reader["Rank"]) : 0;
                            _User.Score = (reader["Score"] != DBNull.Value) ? Convert.ToInt32(reader["Score"]) : 0;
                            _User.FavTeamID = (reader["FavouriteTeam"] != DBNull.Value) ? Convert.ToInt32(reader["FavouriteTeam"]) : 0;
                            result = true;
                        }
                    }
                    reader.Close();
                    command.Dispose();
                }
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc.StackTrace);
                Console.WriteLine(exc.Message);
            }
            // Closing is guarded because the connection may be null, or may never have opened when
            // an exception skipped the body.
            if (dbConnection._Connection != null && dbConnection._Connection.State == System.Data.ConnectionState.Open)
                dbConnection._Connection.Close();
            return result;
        }
        #endregion
    }
}
