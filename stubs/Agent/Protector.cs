// Plain stand-in for the disk-imaging agent service (a host program that is not rebuilt here).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;

namespace Alvovio.VPro.Agent
{
    public enum Compression { None, Standard, High }

    public enum AgentEventType { Information, Warning, Error }

    public class Volume
    {
        public string Id;
        public string Name;
        public string Label;
        public long Size;
        public bool Present;
        public bool Hidden;
        public int StatusDays = 7;
    }

    public class BackupJob
    {
        public string Id;
        public string Name;
        public List<string> VolumeIds = new List<string>();
        public string Destination;
        public List<DayOfWeek> ScheduleDays = new List<DayOfWeek>();
        public int ScheduleMinutes;          // time of day, minutes after midnight
        public bool Enabled = true;
        public string OffsiteFolder;
    }

    public class RecoveryPoint
    {
        public string Id;
        public string VolumeId;
        public string JobId;                 // null for a one-time backup
        public DateTime Time;
        public string FilePath;
        public string Description;
        public Compression Compression;
    }

    public class AgentEvent
    {
        public DateTime Time;
        public AgentEventType Type;
        public string Message;
    }

    public class Protector
    {
        // The saved state (public because XmlSerializer takes public types only).
        public class State
        {
            public List<Volume> Volumes = new List<Volume>();
            public List<BackupJob> Jobs = new List<BackupJob>();
            public List<RecoveryPoint> RecoveryPoints = new List<RecoveryPoint>();
            public List<AgentEvent> Events = new List<AgentEvent>();
            public bool VirtualDiskEnabled = true;
        }

        private static readonly XmlSerializer s_serializer = new XmlSerializer(typeof(State));
        private readonly string m_path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Alvovio", "VProAgent.xml");
        private readonly State m_state = new State();
        private volatile string m_operation = "";
        private volatile int m_percent, m_level = 5;
        private volatile bool m_busy;

        public event EventHandler VolumesChanged;
        public event EventHandler JobsChanged;

        public Protector()
        {
            List<DriveInfo> drives = DriveInfo.GetDrives().Where(d => d.DriveType == DriveType.Fixed && d.IsReady).ToList();
            if (File.Exists(m_path))
                using (Stream stream = File.OpenRead(m_path))
                    m_state = (State)s_serializer.Deserialize(stream);
            else
                m_state.Volumes.AddRange(drives.Select(d => new Volume { Id = d.Name, Name = d.Name, Label = d.VolumeLabel, Size = d.TotalSize }));
            foreach (Volume volume in Volumes)
                volume.Present = drives.Exists(d => d.Name == volume.Name);
        }

        public List<Volume> Volumes { get { return m_state.Volumes; } }
        public List<BackupJob> Jobs { get { return m_state.Jobs; } }
        public List<RecoveryPoint> RecoveryPoints { get { return m_state.RecoveryPoints; } }
        public List<AgentEvent> Events { get { return m_state.Events; } }

        public bool IsLicensed { get { return false; } }
        public bool VirtualDiskEnabled { get { return m_state.VirtualDiskEnabled; } }

        public string CurrentOperation { get { return m_operation; } }
        public int PercentDone { get { return m_percent; } }
        public int PerformanceLevel { get { return m_level; } set { m_level = Math.Max(1, Math.Min(5, value)); } }
        public bool IsBusy { get { return m_busy; } }

        public Volume FindVolume(string volumeId) { return Volumes.Find(v => v.Id == volumeId); }
        public BackupJob FindJob(string jobId) { return Jobs.Find(j => j.Id == jobId); }

        public List<RecoveryPoint> GetRecoveryPoints(string volumeId) { return RecoveryPoints.Where(p => p.VolumeId == volumeId).OrderByDescending(p => p.Time).ToList(); }

        public BackupJob AddJob(BackupJob job)
        {
            job.Id = Guid.NewGuid().ToString();
            Do("Backup job " + job.Name + " created", false, true, () => Jobs.Add(job));
            return job;
        }

        public void UpdateJob(BackupJob job) { Do("Backup job " + job.Name + " changed", false, true, () => Jobs[Jobs.FindIndex(j => j.Id == job.Id)] = job); }
        public void DeleteJob(string jobId) { Do("Backup job deleted", false, true, () => Jobs.Remove(FindJob(jobId))); }
        public void SetJobEnabled(string jobId, bool enabled) { Do("Backup job " + (enabled ? "enabled" : "disabled"), false, true, () => FindJob(jobId).Enabled = enabled); }

        public void RunJob(string jobId, string description, Compression compression)
        {
            BackupJob job = FindJob(jobId);
            StartBackup(job, job.VolumeIds, job.Destination, description, compression);
        }

        public void BackupVolume(string volumeId, string destination) { StartBackup(null, new List<string> { volumeId }, destination, "One-time backup", Compression.Standard); }

        public void RemoveProtection(string volumeId)
        {
            Do("Protection removed from " + FindVolume(volumeId).Name, true, true, () => RemoveFromJobs(volumeId));
        }

        // Takes the drive out of every job; a job left with no drive is deleted.
        private void RemoveFromJobs(string volumeId)
        {
            Jobs.ForEach(j => j.VolumeIds.Remove(volumeId));
            Jobs.RemoveAll(j => j.VolumeIds.Count == 0);
        }

        public void CopyDrive(string sourceVolumeId, string targetVolumeId) { Do("Drive " + FindVolume(sourceVolumeId).Name + " copied to " + FindVolume(targetVolumeId).Name, true, false, () => { }); }

        public void RecoverDrive(string recoveryPointId) { PointOperation("Drive recovered", recoveryPointId, null, null); }
        public void RecoverFiles(string recoveryPointId, string folder) { PointOperation("Files recovered to " + folder, recoveryPointId, folder, null); }
        public string Mount(string recoveryPointId) { return Path.GetDirectoryName(PointOperation("Recovery point mounted", recoveryPointId, null, null)); }
        public void Archive(string recoveryPointId, string folder) { PointOperation("Recovery point archived to " + folder, recoveryPointId, folder, null); }
        public string ConvertToVirtualDisk(string recoveryPointId, string folder) { return PointOperation("Virtual disk made in " + folder, recoveryPointId, folder, ".vhd"); }

        public void DeleteRecoveryPoint(string recoveryPointId)
        {
            Do("Recovery point deleted", true, true, () =>
            {
                RecoveryPoint point = RecoveryPoints.Find(p => p.Id == recoveryPointId);
                RecoveryPoints.Remove(point);
                File.Delete(point.FilePath);
            });
        }

        public void ForgetVolume(string volumeId)
        {
            Do("Drive " + FindVolume(volumeId).Name + " forgotten", true, true, () =>
            {
                Volumes.Remove(FindVolume(volumeId));
                RecoveryPoints.RemoveAll(p => p.VolumeId == volumeId);
                RemoveFromJobs(volumeId);
            });
        }

        public void SetStatusDays(string volumeId, int days) { Do("Status days set to " + days, true, false, () => FindVolume(volumeId).StatusDays = days); }

        // Checks a recovery point's file is there, copies it into the folder if one is given, returns the path.
        private string PointOperation(string message, string id, string folder, string extension)
        {
            string file = null;
            Do(message, true, false, () =>
            {
                file = RecoveryPoints.Find(p => p.Id == id).FilePath;
                if (!File.Exists(file))
                    throw new FileNotFoundException("The recovery point file " + file + " is missing.");
                if (folder != null)
                {
                    string copy = Path.Combine(folder, Path.GetFileNameWithoutExtension(file) + (extension ?? Path.GetExtension(file)));
                    Directory.CreateDirectory(folder);
                    File.Copy(file, copy, true);
                    file = copy;
                }
            });
            return file;
        }

        // Progress for about two seconds (longer at lower levels), then a recovery point file per drive.
        private void StartBackup(BackupJob job, List<string> volumeIds, string destination, string description, Compression compression)
        {
            List<Volume> volumes = volumeIds.Select(FindVolume).ToList();
            string names = string.Join(", ", volumes.Select(v => v.Name));
            m_busy = true;
            m_operation = "Backing up " + names;
            new Thread(() =>
            {
                for (m_percent = 0; m_percent < 100; m_percent += 5)
                    Thread.Sleep(500 / m_level);
                try
                {
                    Do("Backup of " + names + " to " + destination, true, true, () => volumes.ForEach(volume =>
                    {
                        RecoveryPoint point = new RecoveryPoint { Id = Guid.NewGuid().ToString(), VolumeId = volume.Id, JobId = job?.Id,
                            Time = DateTime.Now, Description = description, Compression = compression };
                        point.FilePath = Path.Combine(destination, string.Concat(volume.Name.Select(c => char.IsLetterOrDigit(c) ? c : '_')) + point.Time.ToString("_yyyyMMdd_HHmmss_fff") + ".txt");
                        Directory.CreateDirectory(destination);
                        File.WriteAllLines(point.FilePath, new[] { "Recovery point of " + volume.Name + ", " + point.Time, "Job: " + job?.Name, "Description: " + description });
                        if (!string.IsNullOrEmpty(job?.OffsiteFolder))
                        {
                            Directory.CreateDirectory(job.OffsiteFolder);
                            File.Copy(point.FilePath, Path.Combine(job.OffsiteFolder, Path.GetFileName(point.FilePath)), true);
                        }
                        RecoveryPoints.Add(point);
                    }));
                }
                catch (Exception)
                {
                    // recorded as an error event
                }
                m_operation = "";
                m_percent = 0;
                m_busy = false;
            }) { IsBackground = true }.Start();
        }

        // Changes the state under the lock, records an event (an error if it throws), saves, raises the events.
        private void Do(string message, bool volumes, bool jobs, Action change)
        {
            lock (m_state)
            {
                AgentEvent record = new AgentEvent { Time = DateTime.Now, Message = message };
                Events.Add(record);
                try
                {
                    change();
                }
                catch (Exception ex)
                {
                    record.Type = AgentEventType.Error;
                    record.Message += " failed: " + ex.Message;
                    throw;
                }
                finally
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(m_path));
                    using (Stream stream = File.Create(m_path))
                        s_serializer.Serialize(stream, m_state);
                }
            }
            if (volumes)
                VolumesChanged?.Invoke(this, EventArgs.Empty);
            if (jobs)
                JobsChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
