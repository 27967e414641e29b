// The start: Unity's part for the Camera scene and no more. It builds the scene objects that the
// scripts find by name, opens the camera screen as the scene does, runs frames until the AR
// camera is up and the back key works, releases Escape and prints the level that was loaded.
// Persistent data goes under the folder given as the first argument (default ./data).
using System;
using System.IO;
using AREyeMao;
using BralaNor;
using UnityEngine;

Application.persistentDataPath = Path.GetFullPath(args.Length > 0 ? args[0] : "data");
Directory.CreateDirectory(Application.persistentDataPath);
LogUtil.LOG_PRINT = true;

GameObject uiRoot = new GameObject("UI Root");
GameObject uiCamera = new GameObject("Camera");
uiCamera.transform.SetParent(uiRoot.transform, false);
uiCamera.AddComponent<Camera>();
uiCamera.AddComponent<BlurCommand>();
GameObject blurCamera = new GameObject("BlurCamera");
blurCamera.transform.SetParent(uiRoot.transform, false);
blurCamera.AddComponent<Camera>();
GameObject gameScripts = new GameObject("GameScripts");
gameScripts.AddComponent<AppSqliteCommand>();
gameScripts.AddComponent<SDKCommand>();

UICameraView.Create();
while (GameObject.Find("EyeMiaoARCamera") == null || GameObject.Find("UI Root/UICameraView/UIContainer/LoadAnimBgTexture") != null)
{
    Engine.Frame();
}
Engine.ReleaseKey(KeyCode.Escape);
Engine.Frame();
Console.WriteLine("Loaded level: " + Application.loadedLevelName);
