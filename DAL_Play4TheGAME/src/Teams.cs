/*
 * Keeps one shared in-memory list of teams loaded from the SQLite Team table and updates team
 * fields from lists of IDs or percentage records. The single instance fills the list on first
 * access through GetMyInstance. The round and percentage methods then look teams up in that list
 * by ID and change a field only when the matching Team method returns true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WebServices_Play4TheGAME;

namespace DAL_Play4TheGAME
{
    public class Teams
    {
        #region Singleton

        private static object syncLock = new object();
        private static Teams _teams;
        private Teams()
        {
            All = new List<Team>();
            GetAllTeamsFromDB();
        }

        public static Teams GetMyInstance()
        {
            if (_teams == null)
            {
                // The second null check inside the lock stops two threads that both saw null from
                // each building and loading an instance.
                lock (syncLock)
                {
                    if (_teams == null)
                        _teams = new Teams();
                }
            }

            return _teams;
        }

        #endregion

        #region Properties

        public List<Team> All { get; set; }

        #endregion

        #region TeamsManagement

        /// <summary>
        /// Each team takes the Percentage of the first record with its TeamID, converted to int;
        /// the local value changes only if UpdateTeamPercentage reports success.
        /// </summary>
        public void UpdatePercentages(List<TeamsPercentageDataContract> listOfTeamDataContract)
        {
            int percentage;
            foreach (Team team in All)
            {
                percentage = Convert.ToInt32(listOfTeamDataContract.Where(a => a.TeamID == team.ID).FirstOrDefault().Percentage);
                if (team.UpdateTeamPercentage(percentage))
                    team.LikesPercentage = percentage;
            }
        }

        /// <summary>
        /// Each ID is matched against All; a team is flagged as through only when its own
        /// MovedToNextRound call returns true.
        /// </summary>
        public void MovedToNextRound(List<int> teamIds)
        {
            Team t;
            foreach (int teamId in teamIds)
            {
                t = All.Where(a => a.ID == teamId).FirstOrDefault();
                if (t.MovedToNextRound())
                    t.GoneToNextRound = true;
            }
        }

        public void NotMovedToNextRound(List<int> teamIds)
        {
            Team t;
            foreach (int teamId in teamIds)
            {
                t = All.Where(a => a.ID == teamId).FirstOrDefault();
                if (t.NotMovedToNextRound())
                    t.GoneToNextRound = false;
            }
        }
        #endregion

        #region DBManagement


        public void GetAllTeamsFromDB()
        {
            // Clearing first makes a reload replace the list rather than append duplicates; if
            // opening fails, the list is left empty.
            All.Clear();
            DBConnection dbConnection = new DBConnection();
            try
            {
                dbConnection._Connection.Open();

                if (dbConnection._Connection.State == System.Data.ConnectionState.Open)
                {
                    Mono.Data.Sqlite.SqliteCommand command = dbConnection._Connection.CreateCommand();
                    command.CommandText = "SELECT * FROM Team;";
                    Mono.Data.Sqlite.SqliteDataReader reader = command.ExecuteReader();
                    while (reader.Read())
                    {
                        Team team = new Team(Convert.ToInt32(reader["TeamID"]));
                        team.Name = reader["TeamName"].ToString();
                        team.ShortName = reader["ShortName"].ToString();
                        team.Flag = reader["Flag"].ToString();
                        team.LikesPercentage = Convert.ToInt32(reader["Percentage"]);
                        team.GoneToNextRound = Convert.ToBoolean(reader["GoneToNextRound"]);
                        All.Add(team);
                    }
                    reader.Close();
                    command.Dispose();
                }
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc.StackTrace);
            }
            // The null check covers a missing database file, where the constructor leaves the
            // connection null and Open threw above.
            if (dbConnection._Connection != null && dbConnection._Connection.State == System.Data.ConnectionState.Open)
                dbConnection._Connection.Close();
        }

        #endregion


    }
}
