// Stand-in for EasyTouch's input: there is no touch screen, so the host fires a tap with Tap and
// names the object under the finger; it is picked only while a camera is registered for picking.
using System.Collections.Generic;
using UnityEngine;

public class Gesture
{
    public GameObject pickedObject;
}

public static class EasyTouch
{
    public delegate void SimpleTapHandler(Gesture gesture);

    public static event SimpleTapHandler On_SimpleTap;

    private static readonly List<Camera> mCameras = new List<Camera>();

    public static void AddCamera(Camera cam, bool guiCam)
    {
        mCameras.Add(cam);
    }

    public static void RemoveCamera(Camera cam)
    {
        mCameras.Remove(cam);
    }

    public static void Tap(GameObject underFinger)
    {
        mCameras.RemoveAll(cam => cam == null);
        Gesture gesture = new Gesture();
        gesture.pickedObject = mCameras.Count > 0 ? underFinger : null;
        if (On_SimpleTap != null)
        {
            On_SimpleTap(gesture);
        }
    }
}
