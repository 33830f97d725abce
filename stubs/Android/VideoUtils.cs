// Stand-in for the device video encoder: the JPEG frames are written one after another into the file.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace com.prinelia.imagetovideo
{
    public class VideoUtils
    {
        public string path;
        public List<byte[]> frames = new List<byte[]>();

        public void onVideoBegin(string path, int width, int height, int bitRate)
        {
            this.path = path;
            frames.Clear();
            Debug.Log("Video: begin " + path);
        }

        public void onVideoBufferWrite(byte[] jpeg)
        {
            frames.Add(jpeg);
        }

        public void onVideoFinish()
        {
            using (FileStream file = File.Create(path))
            {
                for (int i = 0; i < frames.Count; i++)
                {
                    file.Write(frames[i], 0, frames[i].Length);
                }
            }
            Debug.Log("Video: " + frames.Count + " frames written to " + path);
            com.unity3d.player.UnityPlayer.UnitySendMessage("GameController", "OnCaptureEnd", path);
        }
    }
}
