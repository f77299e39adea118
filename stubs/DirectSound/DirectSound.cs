// Stand-in for Microsoft.DirectX.DirectSound (Managed DirectX sound, a device API that does not
// exist off Windows). Only the members SoundManager and EditSettings call. It plays no audio:
// buffers read their WAV file's header for Format, Play/Stop/Status and Volume/Pan keep state,
// and one device is enumerated.
using System;
using System.IO;

namespace Microsoft.DirectX.DirectSound
{
    public enum CooperativeLevel { Normal = 1 }

    public enum BufferPlayFlags { Default = 0, Looping = 1 }

    public class Device
    {
        public Device() { }

        /// <summary>
        /// The real Device accepts any sound device the system enumerates; this one throws for
        /// every GUID but its one fixed device.
        /// </summary>
        public Device(Guid guidDev)
        {
            if (guidDev != DevicesCollection.DefaultDevice)
                throw new ArgumentException("No such sound device: " + guidDev);
        }

        /// <summary>
        /// Empty here; the real call sets how the device shares sound hardware for the given
        /// window.
        /// </summary>
        public void SetCooperativeLevel(IntPtr owner, CooperativeLevel level) { }
    }

    public class BufferDescription
    {
        public bool ControlPan { get; set; }
        public bool ControlVolume { get; set; }
        public bool ControlFrequency { get; set; }
        public bool ControlEffects { get; set; }
        public bool GlobalFocus { get; set; }
    }

    public struct BufferStatus
    {
        public bool Playing;
    }

    public struct WaveFormat
    {
        public short Channels;
        public int SamplesPerSecond;
        public short BitsPerSample;
    }

    public class Buffer : IDisposable
    {
        int volume;
        int pan;
        bool playing;
        bool looping;
        DateTime started;
        protected double seconds;

        public WaveFormat Format { get; protected set; }
        public bool Disposed { get; private set; }

        /// <summary>Attenuation in hundredths of a decibel, -10000 (silent) to 0 (full).</summary>
        public int Volume
        {
            get { return volume; }
            set
            {
                if (value < -10000 || value > 0)
                    throw new ArgumentOutOfRangeException("value");
                volume = value;
            }
        }

        public int Pan
        {
            get { return pan; }
            set
            {
                if (value < -10000 || value > 10000)
                    throw new ArgumentOutOfRangeException("value");
                pan = value;
            }
        }

        /// <summary>A one-shot buffer stops by itself once its clip's length has passed.</summary>
        public BufferStatus Status
        {
            get
            {
                // Real status comes from the playing hardware; here it is wall-clock time since
                // Play against the data chunk's length, so a file without one stops on the first
                // read.
                if (playing && !looping && (DateTime.Now - started).TotalSeconds >= seconds)
                    playing = false;
                return new BufferStatus { Playing = playing };
            }
        }

        public void Play(int priority, BufferPlayFlags flags)
        {
            if (Disposed)
                throw new ObjectDisposedException("Buffer");
            looping = flags == BufferPlayFlags.Looping;
            started = DateTime.Now;
            playing = true;
        }

        public void Stop()
        {
            playing = false;
        }

        public void Dispose()
        {
            playing = false;
            Disposed = true;
        }
    }

    public class SecondaryBuffer : Buffer
    {
        /// <summary>Reads the RIFF/WAVE header of the file; throws on anything else.</summary>
        public SecondaryBuffer(string fileName, BufferDescription desc, Device parent)
        {
            if (parent == null)
                throw new ArgumentNullException("parent");
            using (BinaryReader r = new BinaryReader(File.OpenRead(fileName)))
            {
                if (new string(r.ReadChars(4)) != "RIFF")
                    throw new InvalidDataException("Not a RIFF file: " + fileName);
                r.ReadInt32();
                if (new string(r.ReadChars(4)) != "WAVE")
                    throw new InvalidDataException("Not a WAVE file: " + fileName);
                WaveFormat format = new WaveFormat();
                int bytesPerSecond = 0;
                bool haveFormat = false;
                while (r.BaseStream.Position + 8 <= r.BaseStream.Length)
                {
                    string id = new string(r.ReadChars(4));
                    int size = r.ReadInt32();
                    long next = r.BaseStream.Position + size + (size & 1);
                    if (id == "fmt ")
                    {
                        r.ReadInt16();
                        format.Channels = r.ReadInt16();
                        format.SamplesPerSecond = r.ReadInt32();
                        bytesPerSecond = r.ReadInt32();
                        r.ReadInt16();
                        format.BitsPerSample = r.ReadInt16();
                        haveFormat = true;
                    }
                    else if (id == "data" && haveFormat && bytesPerSecond > 0)
                    {
                        seconds = (double)size / bytesPerSecond;
                    }
                    r.BaseStream.Position = next;
                }
                if (!haveFormat)
                    throw new InvalidDataException("No format chunk: " + fileName);
                Format = format;
            }
        }
    }

    public class DeviceInformation
    {
        public string Description;
        public Guid DriverGuid;
    }

    /// <summary>Enumerates the one device there is. Current is null until MoveNext.</summary>
    public class DevicesCollection
    {
        internal static readonly Guid DefaultDevice = new Guid("def00000-9c6d-47ed-aaf1-4dda8f2b5c03");
        static readonly DeviceInformation[] devices =
        {
            new DeviceInformation { Description = "Primary Sound Driver", DriverGuid = DefaultDevice }
        };
        int position = -1;

        public object Current
        {
            get { return position >= 0 && position < devices.Length ? devices[position] : null; }
        }

        public bool MoveNext()
        {
            if (position < devices.Length)
                position++;
            return position < devices.Length;
        }

        public void Reset()
        {
            position = -1;
        }
    }
}
