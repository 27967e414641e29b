// Stand-in for SqliteForUnity3D's connection factory: it hands on to sqlite-net-pcl, which opens
// (and so creates) the database file.
namespace SqliteForUnity3D
{
    public interface ISQLiteConnection
    {
        void Close();
    }

    public class ConnectionFactory
    {
        public ISQLiteConnection Create(string databasePath)
        {
            return new Connection(databasePath);
        }

        private sealed class Connection : SQLite.SQLiteConnection, ISQLiteConnection
        {
            public Connection(string databasePath) : base(databasePath)
            {
            }
        }
    }
}
