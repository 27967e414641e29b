// Stand-in for Vuforia's recognised pictures: the host makes the target object and tells its
// trackable's name and size, as Vuforia does when it recognises a picture.
using UnityEngine;

namespace Vuforia
{
    public interface Trackable
    {
    }

    public class ImageTarget : Trackable
    {
        private readonly Vector2 mSize;

        public ImageTarget(Vector2 size)
        {
            mSize = size;
        }

        public Vector2 GetSize()
        {
            return mSize;
        }
    }

    public class TrackableBehaviour : MonoBehaviour
    {
        public string TrackableName { get; set; }
        public Trackable Trackable { get; set; }
    }
}
