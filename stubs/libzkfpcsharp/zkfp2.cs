// Stand-in for the USB fingerprint reader's SDK (libzkfpcsharp) and the reader itself, with only
// the members the kiosk calls. A reader is attached when the environment variable ZKFP_READER
// names a file: that file is the finger on the reader. Putting a finger on it means writing a
// template there as Base64 text (the form of the template files); a capture reads it and takes
// the finger away (deletes the file).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace libzkfpcsharp
{
    public class zkfperrdef
    {
        public const int ZKFP_ERR_OK = 0;
    }

    public class zkfp
    {
        public static int ZKFP_ERR_OK = 0;

        public static byte[] Base64String2Blob(string base64)
        {
            return Convert.FromBase64String(base64.Trim());
        }
    }

    public class zkfp2
    {
        private const int ErrFail = -1, ErrNotInit = -2, ErrCapture = -8, ErrNoMatch = -17, ErrHandle = -7;
        private const int Width = 300, Height = 400, Dpi = 500, MatchThreshold = 80;
        private static bool _initialized;
        private static readonly Dictionary<IntPtr, Dictionary<int, byte[]>> Caches = new Dictionary<IntPtr, Dictionary<int, byte[]>>();
        private static int _nextHandle = 1;

        private static string FingerFile => Environment.GetEnvironmentVariable("ZKFP_READER");

        public static int Init()
        {
            _initialized = true;
            return zkfperrdef.ZKFP_ERR_OK;
        }

        public static int Terminate()
        {
            _initialized = false;
            return zkfperrdef.ZKFP_ERR_OK;
        }

        public static int GetDeviceCount()
        {
            return _initialized && !string.IsNullOrEmpty(FingerFile) ? 1 : 0;
        }

        public static IntPtr OpenDevice(int index)
        {
            return index < GetDeviceCount() ? new IntPtr(_nextHandle++) : IntPtr.Zero;
        }

        public static int CloseDevice(IntPtr devHandle)
        {
            return devHandle == IntPtr.Zero ? ErrHandle : zkfperrdef.ZKFP_ERR_OK;
        }

        /// <summary>
        /// Parameter 1 is the image width, 2 the height and 3 the DPI, each as 4 bytes.
        /// </summary>
        public static int GetParameters(IntPtr devHandle, int code, byte[] paramValue, ref int size)
        {
            int[] values = { 0, Width, Height, Dpi };
            if (devHandle == IntPtr.Zero || code < 1 || code > 3 || size < 4)
                return ErrFail;
            BitConverter.GetBytes(values[code]).CopyTo(paramValue, 0);
            size = 4;
            return zkfperrdef.ZKFP_ERR_OK;
        }

        public static bool ByteArray2Int(byte[] buf, ref int value)
        {
            if (buf == null || buf.Length < 4)
                return false;
            value = BitConverter.ToInt32(buf, 0);
            return true;
        }

        /// <summary>
        /// Reads the finger on the reader into the template buffer (the rest of it cleared) and
        /// takes the finger away.
        /// </summary>
        public static int AcquireFingerprint(IntPtr devHandle, byte[] imgBuffer, byte[] template, ref int size)
        {
            if (!_initialized || devHandle == IntPtr.Zero)
                return ErrNotInit;
            if (!File.Exists(FingerFile))
                return ErrCapture;
            byte[] captured = zkfp.Base64String2Blob(File.ReadAllText(FingerFile));
            File.Delete(FingerFile);
            if (captured.Length > size)
                return ErrCapture;
            Array.Clear(template, 0, template.Length);
            captured.CopyTo(template, 0);
            size = captured.Length;
            return zkfperrdef.ZKFP_ERR_OK;
        }

        public static IntPtr DBInit()
        {
            var handle = new IntPtr(_nextHandle++);
            Caches[handle] = new Dictionary<int, byte[]>();
            return handle;
        }

        public static int DBAdd(IntPtr dbHandle, int fid, byte[] template)
        {
            if (!Caches.TryGetValue(dbHandle, out var cache))
                return ErrHandle;
            cache[fid] = template;
            return zkfperrdef.ZKFP_ERR_OK;
        }

        public static int DBClear(IntPtr dbHandle)
        {
            if (!Caches.TryGetValue(dbHandle, out var cache))
                return ErrHandle;
            cache.Clear();
            return zkfperrdef.ZKFP_ERR_OK;
        }

        /// <summary>
        /// Finds the stored template most like the capture: the score is the share (0-100) of
        /// bytes that agree; below 80 nothing matches.
        /// </summary>
        public static int DBIdentify(IntPtr dbHandle, byte[] capture, ref int fid, ref int score)
        {
            if (!Caches.TryGetValue(dbHandle, out var cache))
                return ErrHandle;
            int captureLength = Array.FindLastIndex(capture, b => b != 0) + 1;
            var best = cache
                .Select(entry => new { entry.Key, Score = Similarity(entry.Value, capture, captureLength) })
                .OrderByDescending(o => o.Score)
                .FirstOrDefault();
            if (best == null || best.Score < MatchThreshold)
                return ErrNoMatch;
            fid = best.Key;
            score = best.Score;
            return zkfperrdef.ZKFP_ERR_OK;
        }

        private static int Similarity(byte[] stored, byte[] capture, int captureLength)
        {
            int length = Math.Max(stored.Length, captureLength);
            int same = Enumerable.Range(0, Math.Min(stored.Length, captureLength)).Count(i => stored[i] == capture[i]);
            return length == 0 ? 0 : same * 100 / length;
        }
    }
}
