// Stand-in for the SDK's DirectShow-style desktop video player and its pool (used by VideoPlayerForWindows): a clip's
// size and duration come from its MP4 header (mvhd and tkhd boxes); frames are not decoded, and the play position
// runs on the engine's frame clock (Time.time).
using System;
using System.IO;
using System.Text;
using UnityEngine;

namespace ZALRAVIK.SDK.Util
{
    public class DSVideoPlayer
    {
        int width, height, duration;
        bool open, playing, loop;
        int basePosition;
        float startTime;
        Delegate prepared;

        /// <summary>The id of the VideoPlayerForWindows that opened the current clip (0: none).</summary>
        public int CurrentID { get; set; }

        public void SetPreparedNotifyCallBack(Delegate callback) { prepared = callback; }

        /// <summary>Reads the clip's header; a missing or unreadable file leaves the size 0 x 0.</summary>
        public void Open(string path)
        {
            Close();
            try
            {
                using (var r = new BinaryReader(File.OpenRead(path))) ReadBoxes(r, r.BaseStream.Length);
            }
            catch (Exception e)
            {
                Debug.Log("DSVideoPlayer: cannot read " + path + ": " + e.Message);
            }
            open = width > 0 && height > 0;
            if (open && prepared != null) prepared.DynamicInvoke(0);
        }

        void ReadBoxes(BinaryReader r, long end)
        {
            while (r.BaseStream.Position + 8 <= end)
            {
                long start = r.BaseStream.Position;
                long size = Big(r, 4);
                string type = Encoding.ASCII.GetString(r.ReadBytes(4));
                if (size == 1) size = Big(r, 8);
                else if (size == 0) size = end - start;
                if (size < 8) return;
                if (type == "moov" || type == "trak") ReadBoxes(r, start + size);
                else if (type == "mvhd") ReadMvhd(r);
                else if (type == "tkhd") ReadTkhd(r, start + size);
                r.BaseStream.Position = start + size;
            }
        }

        void ReadMvhd(BinaryReader r)
        {
            int version = r.ReadByte();
            r.ReadBytes(3 + (version == 1 ? 16 : 8));
            long timescale = Big(r, 4), length = Big(r, version == 1 ? 8 : 4);
            if (timescale > 0) duration = (int)(length * 1000 / timescale);
        }

        // Width and height are the box's last two 16.16 numbers; the first track with a size is the picture.
        void ReadTkhd(BinaryReader r, long end)
        {
            r.BaseStream.Position = end - 8;
            int w = (int)(Big(r, 4) >> 16), h = (int)(Big(r, 4) >> 16);
            if (width == 0 && w > 0 && h > 0) { width = w; height = h; }
        }

        static long Big(BinaryReader r, int bytes)
        {
            long v = 0;
            for (int i = 0; i < bytes; i++) v = (v << 8) | r.ReadByte();
            return v;
        }

        public void GetDimension(out int width, out int height) { width = this.width; height = this.height; }

        /// <summary>Duration in milliseconds.</summary>
        public int GetDuration() { return duration; }

        public void Loop(bool loop) { this.loop = loop; }

        public void Play()
        {
            if (!open || playing) return;
            startTime = Time.time;
            playing = true;
        }

        public void Pause()
        {
            basePosition = GetCurrentPosition();
            playing = false;
        }

        public void Stop()
        {
            playing = false;
            basePosition = 0;
        }

        public void Close()
        {
            Stop();
            open = false;
            width = height = duration = 0;
        }

        /// <summary>Position in milliseconds: where play started plus the frame-clock time since, wrapped when looping.</summary>
        public int GetCurrentPosition()
        {
            if (!playing) return basePosition;
            int pos = basePosition + (int)((Time.time - startTime) * 1000f);
            if (duration <= 0) return pos;
            return loop ? pos % duration : Math.Min(pos, duration);
        }

        public void SetPosition(int msec)
        {
            basePosition = Math.Max(0, duration > 0 ? Math.Min(msec, duration) : msec);
            startTime = Time.time;
        }

        /// <summary>0 while a clip is open (the frame is left as it is: nothing is decoded), -1 otherwise.</summary>
        public int GetFrame(Color32[] frame) { return open ? 0 : -1; }
    }

    /// <summary>The desktop player pool: one shared player, handed between VideoPlayerForWindows ids.</summary>
    public class ZalraVikVpManager
    {
        static ZalraVikVpManager inst;
        public static ZalraVikVpManager Instance { get { return inst ?? (inst = new ZalraVikVpManager()); } }

        DSVideoPlayer player;
        int lastId;

        public DSVideoPlayer CreateSingleDSVideoPlayer() { return player ?? (player = new DSVideoPlayer()); }

        public int CreateVideoPlayerID() { return ++lastId; }

        /// <summary>A released id no longer owns the shared player.</summary>
        public void ReleaseVideoPlayerID(int id)
        {
            if (player != null && player.CurrentID == id) player.CurrentID = 0;
        }
    }
}
