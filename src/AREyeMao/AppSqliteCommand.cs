/*
 * Unity component that, on Start, builds a database path under persistentDataPath, creates its
 * Database folder, logs the Unity paths, and creates an empty SQLite file only when none exists
 * there. The path is published through a static field, so it stays null until some instance's
 * Start has run.
 */
using UnityEngine;
using SqliteForUnity3D;
using BralaNor;

namespace AREyeMao
{
	public class AppSqliteCommand : MonoBehaviour 
	{
		public static string DB_ABS_FILEPATH = null;
		private ConnectionFactory mFactory = null;
		private ISQLiteConnection mSQLite = null;

		public AppSqliteCommand ()
		{	
		}

		void Start () 
		{
			InitAppSqlite ();
		}

		private void InitAppSqlite()
		{
			//配置数据库文件存储的绝对路径
			DB_ABS_FILEPATH = string.Format("{0}/{1}", Application.persistentDataPath, "Database/LKKAREyeMao.db");//实际手机或电脑运行的时候的抽取的外部数据库文件路径
			//创建存放数据库文件的目录
			FileUtil.DirCreate (FileUtil.FilePersistentPath("Database")); 
			LogUtil.Log("Application.dataPath =" + Application.dataPath);
			LogUtil.Log("Application.persistentDataPath =" + Application.persistentDataPath);
			LogUtil.Log("Application.temporaryCachePath =" + Application.temporaryCachePath);
			LogUtil.Log("DB_ABS_FILEPATH: " + DB_ABS_FILEPATH);
			//若本地不存在数据库文件，初始化创建数据库文件
			if (!System.IO.File.Exists(DB_ABS_FILEPATH)) 
			{
				// The connection only serves to create the empty file; it is closed and both
				// references are dropped right after.
				mFactory = new ConnectionFactory ();
				mSQLite = mFactory.Create(DB_ABS_FILEPATH);
				mSQLite.Close();
				mSQLite = null;
				mFactory = null;
				LogUtil.Log("NO: Create Database File!");
			} else 
			{
				// An existing file is left untouched, and its contents and schema are not checked.
				LogUtil.Log("YES: Have Old Database File!");
			}
		}

		private void OnDestroy()
		{
			// The connection fields are non-null only inside the file-creation branch, so clearing
			// them here does not close anything.
			mFactory = null;
			mSQLite = null;
			LogUtil.Log ("OnDestroy : " + this.GetType ().Name);
		}
	}
}
