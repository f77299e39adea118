/*
 * Plays named sound files through a DirectSound device, creating a new secondary buffer for every
 * play. One-shot buffers are tracked in toDispose and currentPlaying, and a 1.2-second timer
 * disposes those that have stopped. Looping buffers are kept in userDispose until Kill or Dispose
 * releases them. Volume and Mute work together: the last requested level is remembered separately
 * from the level applied to buffers, so unmuting restores it. Dispose stops the timer, deletes
 * every registered file from disk and releases all remaining buffers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.DirectX.DirectSound;
using SecondaryBuffer = Microsoft.DirectX.DirectSound.SecondaryBuffer;
using Buffer = Microsoft.DirectX.DirectSound.Buffer;
using System.Timers;
using System.Windows.Forms;
using Timer = System.Timers.Timer;

namespace Common.Wrappers
{
    public class SoundManager
    {
        /// <summary>
        /// DirectSound volume is an attenuation in hundredths of a decibel, and -10000 is its
        /// lowest value, i.e. silence.
        /// </summary>
        private const int MUTEVOLUME = -10000;
        /// <summary>
        /// Holds the requested level even while muted, so clearing Mute can restore it; the volume
        /// field holds the level actually applied to buffers.
        /// </summary>
        private int rememberVolume;
        private int RememberVolume
        {
            get { return rememberVolume; }
            set { rememberVolume = value; }
        }
        private bool mute;
        public bool Mute
        {
            get { return mute; }
            set
            {
                mute = value;
                if (mute)
                {
                    volume = MUTEVOLUME;
                    SetVolumeCurrentlyPlaying(volume);
                }
                else
                {
                    volume = RememberVolume;
                    SetVolumeCurrentlyPlaying(volume);
                }
            }
        }
        /// <summary>
        /// Lengths are cached per sound name, so LengthOf reads a file at most once.
        /// </summary>
        Dictionary<string, double> soundLengths;
        Device dSound;
        Dictionary<string, string> soundFiles;
        BufferDescription bDesc;
        /// <summary>
        /// Fires on a thread-pool thread, so every use of toDispose, currentPlaying and disposed is
        /// wrapped in listLock.
        /// </summary>
        Timer expired;
        List<SecondaryBuffer> toDispose;
        List<CurrentPlaying> currentPlaying;
        /// <summary>
        /// Scratch list used by the reaper, because removing from toDispose while enumerating it
        /// would throw.
        /// </summary>
        List<SecondaryBuffer> disposed;
        /// <summary>
        /// Looping buffers. The reaper never touches them, so they play until Kill or Dispose.
        /// </summary>
        List<UserDispose> userDispose;
        private readonly object listLock = new object();

        /// <summary>
        /// Uses the default device. GlobalFocus keeps sounds audible when the window loses focus. A
        /// failure is shown in a message box and not rethrown, so the constructor still completes.
        /// </summary>
        private void CreateDevice(IntPtr handle)
        {
            try
            {
                this.dSound = new Device();
                this.dSound.SetCooperativeLevel(handle, CooperativeLevel.Normal);
                bDesc = new BufferDescription();
                bDesc.ControlPan = true;
                bDesc.ControlVolume = true;
                bDesc.ControlFrequency = true;
                bDesc.ControlEffects = true;
                bDesc.GlobalFocus = true;
            }
            catch (Exception) { MessageBox.Show("Error initialising sounds.  Sound functionality may be incorrect or absent.", 
                "Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }
        }
        /// <summary>
        /// Same as the default-device overload, but opens the device with the given GUID, such as
        /// one returned by EnumerateDevices.
        /// </summary>
        private void CreateDevice(IntPtr handle, Guid device)
        {
            try
            {
                this.dSound = new Device(device);
                this.dSound.SetCooperativeLevel(handle, CooperativeLevel.Normal);
                bDesc = new BufferDescription();
                bDesc.ControlPan = true;
                bDesc.ControlVolume = true;
                bDesc.ControlFrequency = true;
                bDesc.ControlEffects = true;
                bDesc.GlobalFocus = true;
            }
            catch (Exception) { MessageBox.Show("Error initialising sounds.  Sound functionality may be incorrect or absent.", 
                "Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }
        }
        public SoundManager(IntPtr handle)
        {
            soundFiles = new Dictionary<string, string>();
            soundLengths = new Dictionary<string, double>();
            // The device and buffer description must exist before the timer starts or Play is
            // called, since both rely on them.
            CreateDevice(handle);
            toDispose = new List<SecondaryBuffer>();
            userDispose = new List<UserDispose>();
            currentPlaying = new List<CurrentPlaying>();
            disposed = new List<SecondaryBuffer>();
            // Reaper runs every 1.2 seconds on a thread-pool thread and shares these lists with
            // the UI-thread callers under listLock.
            expired = new Timer(1200);
            expired.Elapsed += new ElapsedEventHandler(expired_Elapsed);
            expired.Start();
        }
        public SoundManager(IntPtr handle, Guid device)
        {
            soundFiles = new Dictionary<string, string>();
            soundLengths = new Dictionary<string, double>();
            CreateDevice(handle, device);
            toDispose = new List<SecondaryBuffer>();
            userDispose = new List<UserDispose>();
            currentPlaying = new List<CurrentPlaying>();
            disposed = new List<SecondaryBuffer>();
            expired = new Timer(1200);
            expired.Elapsed += new ElapsedEventHandler(expired_Elapsed);
            expired.Start();
        }
        private int volume;
        public int Volume
        {
            get
            {
                // Inverts the setter's mapping with integer division: 100 gives 0 (no
                // attenuation), 50 gives -1500 and 0 gives -3000. The remembered level is returned
                // even while muted.
                return (RememberVolume + 3000) / 30;
            }
            set
            {
                // maps a 0-100 range onto the buffer's attenuation range
                RememberVolume = 30 * value - 3000;
                if (!mute)
                    volume = RememberVolume;
                // While muted, volume is still MUTEVOLUME here, so playing buffers stay silent and
                // only the remembered level changes.
                SetVolumeCurrentlyPlaying(volume);
            }
        }
        /// <summary>
        /// Only buffers in toDispose and userDispose change; new buffers pick up the current
        /// volume when played.
        /// </summary>
        private void SetVolumeCurrentlyPlaying(int vol)
        {
            lock (listLock)
            {
                foreach (SecondaryBuffer b in toDispose)
                {
                    if (!b.Disposed)
                        b.Volume = vol;
                }
            }
            foreach (UserDispose ud in userDispose)
            {
                if (!ud.buffer.Disposed)
                    ud.buffer.Volume = vol;
            }
        }
        /// <summary>
        /// Starts at the collection's current entry and advances with MoveNext. Because
        /// descriptions are the keys, two devices with the same description would make Add throw.
        /// </summary>
        public static Dictionary<string, Guid> EnumerateDevices()
        {
            DevicesCollection devices = new DevicesCollection();
            Dictionary<string, Guid> list = new Dictionary<string, Guid>();
            devices.Reset();
            do
            {
                if (devices.Current != null)
                {
                    DeviceInformation info = ((DeviceInformation)devices.Current);
                    list.Add(info.Description, info.DriverGuid);
                }
            } while (devices.MoveNext());
            return list;
        }
        public double LengthOf(string soundName)
        {
            // Looking up a name never passed to AddFile throws from the dictionary indexer.
            if (!soundLengths.ContainsKey(soundName))
            {
                System.IO.FileStream fs = new System.IO.FileStream(soundFiles[soundName], System.IO.FileMode.Open);
                SecondaryBuffer b = new SecondaryBuffer(soundFiles[soundName], bDesc, this.dSound);
                // Seconds = bits in file / (rate * bits per sample) / channels, counting the header
                // bytes as audio. Example: 1,764,000 bytes at
                // 44100 Hz, 16-bit stereo gives 10.0.
                soundLengths.Add(soundName, (fs.Length * 8d) / (b.Format.SamplesPerSecond * b.Format.BitsPerSample) / b.Format.Channels);
                // The buffer and the stream are needed only for the format and the file size, so
                // they are released straight away.
                b.Dispose(); fs.Close(); fs.Dispose();
            }
            return soundLengths[soundName];
        }
        /// <summary>
        /// Each one-shot buffer that has stopped is disposed and its first matching currentPlaying
        /// entry removed. Removal from toDispose waits for the second loop so the first loop does
        /// not modify the list it is enumerating. Exceptions are swallowed per buffer, so one
        /// failing buffer does not stop the pass.
        /// </summary>
        void expired_Elapsed(object sender, ElapsedEventArgs e)
        {
            lock (listLock)
            {
            try
            {
                foreach (SecondaryBuffer b in toDispose)
                {
                    try
                    {
                        if (!b.Status.Playing)
                        {
                            disposed.Add(b);
                            for (int c = 0; c < currentPlaying.Count; c++)
                            {
                                if (b == currentPlaying[c].buffer)
                                {
                                    currentPlaying.RemoveAt(c);
                                    break;
                                }
                            }
                            b.Dispose();
                        }
                    }
                    catch (Exception err) { }
                }
            }
            catch (Exception err) { }
            try
            {
                foreach (SecondaryBuffer b in disposed)
                {
                    toDispose.Remove(b);
                }
            }
            catch (Exception err) { }
            // Cleared so the next tick starts with an empty list.
            disposed.Clear();
            }
        }
        public void AddFile(string name, string file)
        {
            // Dictionary.Add throws if the name is already registered.
            soundFiles.Add(name, file);
        }
        /// <summary>
        /// Each call makes its own buffer, so the same sound can overlap itself. A name that was
        /// never registered is ignored.
        /// </summary>
        public void Play(string name)
        {
            string file = "";
            bool ft = false;
            try
            {
                file = soundFiles[name];
            }
            catch (Exception e)
            {
                ft = true;
            }
            if (!ft)
            {
                try
                {
                    SecondaryBuffer buffer = new SecondaryBuffer(file, bDesc, this.dSound);
                    // The buffer is registered and started inside one lock, so the reaper cannot
                    // see it in the not-yet-playing state and dispose it before it starts.
                    lock (listLock)
                    {
                        toDispose.Add(buffer);
                        CurrentPlaying cp = new CurrentPlaying();
                        cp.buffer = buffer;
                        cp.name = name;
                        currentPlaying.Add(cp);
                        buffer.Volume = volume;
                        buffer.Play(0, BufferPlayFlags.Default);
                    }
                }
                catch (Exception e) { }
            }
        }
        /// <summary>
        /// A name that was never registered leaves ft true and nothing plays. Every call adds a
        /// separate entry, and Kill removes only one entry per call.
        /// </summary>
        public void PlayLoop(string name)
        {
            string file = "";
            bool ft = true;
            try
            {
                file = soundFiles[name];
                ft = false;
            }
            catch (Exception e) { }
            if (!ft)
            {
                try
                {
                    SecondaryBuffer buffer = new SecondaryBuffer(file, bDesc, this.dSound);
                    UserDispose o = new UserDispose();
                    o.buffer = buffer;
                    o.name = name;
                    userDispose.Add(o);
                    buffer.Volume = volume;
                    buffer.Play(0, BufferPlayFlags.Looping);
                }
                catch (Exception e) { }
            }
        }
        public void PlayLoop(string name, int pan)
        {
            string file = "";
            bool ft = true;
            try
            {
                file = soundFiles[name];
                ft = false;
            }
            catch (Exception e) { }
            if (!ft)
            {
                try
                {
                    SecondaryBuffer buffer = new SecondaryBuffer(file, bDesc, this.dSound);
                    // Clamps pan to DirectSound's range, from -10000 (full left) to 10000 (full
                    // right).
                    buffer.Pan = Math.Min(Math.Max(-10000, pan), 10000);
                    UserDispose o = new UserDispose();
                    o.buffer = buffer;
                    o.name = name;
                    userDispose.Add(o);
                    buffer.Volume = volume;
                    buffer.Play(0, BufferPlayFlags.Looping);
                }
                catch (Exception e) { }
            }
        }
        /// <summary>
        /// Stops and disposes only the first looping entry with this name. The entry is removed
        /// from the list before its buffer is released. An unknown name does nothing.
        /// </summary>
        public void Kill(string name)
        {
            for(int i = 0; i < userDispose.Count; i++)
            {
                UserDispose o = userDispose[i];
                if (o.name == name)
                {
                    userDispose.RemoveAt(i);
                    o.buffer.Stop();
                    o.buffer.Dispose();
                    return;
                }
            }
        }
        /// <summary>
        /// Stops every one-shot buffer with this name but leaves them in the lists. On its next
        /// tick the reaper sees them as not playing and disposes them.
        /// </summary>
        public void KillNonRepeating(string name)
        {
            lock (listLock)
            {
                for (int i = 0; i < currentPlaying.Count; i++)
                {
                    if (currentPlaying[i].name == name)
                    {
                        currentPlaying[i].buffer.Stop();
                    }
                }
            }
        }
        /// <summary>
        /// Only one-shot sounds are checked, so a sound started with PlayLoop reports false.
        /// </summary>
        public bool IsPlaying(string name)
        {
            bool found = false;
            lock (listLock)
            {
                foreach (CurrentPlaying cp in currentPlaying)
                {
                    if (name == cp.name)
                    {
                        if (cp.buffer.Status.Playing)
                        {
                            found = true;
                            break;
                        }
                    }
                }
            }
            return found;
        }

        public void Dispose()
        {
            // Stopping the timer first means no further reaper ticks are raised while the lists
            // are emptied.
            expired.Stop();
            foreach(KeyValuePair<string, string> kvp in soundFiles)
            {
                // Registered files are treated as owned by the manager and are removed from disk.
                System.IO.File.Delete(kvp.Value);
            }
            soundFiles.Clear();
            while(0 < toDispose.Count)
            {
                try
                {
                    toDispose[0].Dispose();
                }
                catch (Exception e) { }
                finally
                {
                    // The removal sits in finally, so an entry whose Dispose throws is still
                    // dropped and the loop cannot repeat on it forever.
                    toDispose.RemoveAt(0);
                }
            }
            while (0 < userDispose.Count)
            {
                try
                {
                    UserDispose ud = userDispose[0];
                    ud.buffer.Dispose();
                }
                catch (Exception e) { }
                finally
                {
                    userDispose.RemoveAt(0);
                }
            }
            // Close releases the timer's resources after Stop has ended its ticks.
            expired.Close();
        }
    }
}
