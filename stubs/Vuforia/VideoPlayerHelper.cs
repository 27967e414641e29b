// Stand-in for Vuforia's video player on the device: nothing is decoded or drawn. A readable MP4
// file loads as READY, anything else is ERROR; playing moves the position with the simulated clock
// and ends at the length in the file's mvhd box.
using System;
using System.IO;
using UnityEngine;

namespace Vuforia
{
    public class VideoPlayerHelper
    {
        public enum MediaState
        {
            REACHED_END,
            PAUSED,
            STOPPED,
            PLAYING,
            READY,
            NOT_READY,
            ERROR,
        }

        private MediaState mState = MediaState.NOT_READY;
        private float mLength;
        private float mStartPosition;
        private float mStartTime;

        /// <summary>
        /// A relative name is read from the streaming assets, as on the device.
        /// </summary>
        public bool Load(string filename)
        {
            string path = Path.IsPathRooted(filename) ? filename : Application.streamingAssetsPath + "/" + filename;
            try
            {
                mLength = ReadLength(File.ReadAllBytes(path));
            }
            catch (Exception)
            {
                mLength = -1f;
            }
            mState = mLength >= 0f ? MediaState.READY : MediaState.ERROR;
            return mState == MediaState.READY;
        }

        public bool Play(bool fullScreen, float seekPosition)
        {
            if (mState == MediaState.NOT_READY || mState == MediaState.ERROR)
            {
                return false;
            }
            mStartPosition = Math.Min(seekPosition, mLength);
            mStartTime = Time.time;
            mState = MediaState.PLAYING;
            return true;
        }

        public MediaState GetStatus()
        {
            if (mState == MediaState.PLAYING && GetCurrentPosition() >= mLength)
            {
                mStartPosition = mLength;
                mState = MediaState.REACHED_END;
            }
            return mState;
        }

        public float GetCurrentPosition()
        {
            return mState == MediaState.PLAYING ? Math.Min(mStartPosition + Time.time - mStartTime, mLength) : mStartPosition;
        }

        public bool Unload()
        {
            mState = MediaState.NOT_READY;
            return true;
        }

        /// <summary>
        /// Seconds from the mvhd box inside moov, after an ftyp box; -1 when the file is no MP4.
        /// </summary>
        private static float ReadLength(byte[] data)
        {
            bool ftyp = false;
            for (int offset = 0; offset + 8 <= data.Length;)
            {
                long size = (uint)BigEndian(data, offset);
                string type = System.Text.Encoding.ASCII.GetString(data, offset + 4, 4);
                if (size < 8 || offset + size > data.Length)
                {
                    return -1f;
                }
                if (type == "ftyp")
                {
                    ftyp = true;
                }
                if (type == "moov" && ftyp)
                {
                    offset += 8;
                    continue;
                }
                if (type == "mvhd" && ftyp)
                {
                    bool wide = data[offset + 8] == 1;
                    int timescale = BigEndian(data, offset + (wide ? 28 : 20));
                    long duration = wide ? (long)BigEndian(data, offset + 32) << 32 | (uint)BigEndian(data, offset + 36)
                        : (uint)BigEndian(data, offset + 24);
                    return timescale > 0 ? (float)duration / timescale : -1f;
                }
                offset += (int)size;
            }
            return -1f;
        }

        private static int BigEndian(byte[] data, int offset)
        {
            return data[offset] << 24 | data[offset + 1] << 16 | data[offset + 2] << 8 | data[offset + 3];
        }
    }
}
