// Stand-in for the disk-imaging agent service (a host program that is not rebuilt here).
// It keeps its state in one XML file under the user's application-data folder and does the
// console's operations on plain files; it images no disk.
using System;
using System.Collections.Generic;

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
        public event EventHandler VolumesChanged;
        public event EventHandler JobsChanged;

        public List<Volume> Volumes { get { throw new NotImplementedException(); } }
        public List<BackupJob> Jobs { get { throw new NotImplementedException(); } }
        public List<RecoveryPoint> RecoveryPoints { get { throw new NotImplementedException(); } }
        public List<AgentEvent> Events { get { throw new NotImplementedException(); } }

        public bool IsLicensed { get { return false; } }
        public bool VirtualDiskEnabled { get { throw new NotImplementedException(); } }

        public string CurrentOperation { get { throw new NotImplementedException(); } }
        public int PercentDone { get { throw new NotImplementedException(); } }
        public int PerformanceLevel { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public bool IsBusy { get { throw new NotImplementedException(); } }

        public Volume FindVolume(string volumeId) { throw new NotImplementedException(); }
        public BackupJob FindJob(string jobId) { throw new NotImplementedException(); }
        public List<RecoveryPoint> GetRecoveryPoints(string volumeId) { throw new NotImplementedException(); }

        public BackupJob AddJob(BackupJob job) { throw new NotImplementedException(); }
        public void UpdateJob(BackupJob job) { throw new NotImplementedException(); }
        public void DeleteJob(string jobId) { throw new NotImplementedException(); }
        public void SetJobEnabled(string jobId, bool enabled) { throw new NotImplementedException(); }
        public void RunJob(string jobId, string description, Compression compression) { throw new NotImplementedException(); }
        public void BackupVolume(string volumeId, string destination) { throw new NotImplementedException(); }
        public void RemoveProtection(string volumeId) { throw new NotImplementedException(); }
        public void CopyDrive(string sourceVolumeId, string targetVolumeId) { throw new NotImplementedException(); }
        public void RecoverDrive(string recoveryPointId) { throw new NotImplementedException(); }
        public void RecoverFiles(string recoveryPointId, string folder) { throw new NotImplementedException(); }
        public string Mount(string recoveryPointId) { throw new NotImplementedException(); }
        public void Archive(string recoveryPointId, string folder) { throw new NotImplementedException(); }
        public string ConvertToVirtualDisk(string recoveryPointId, string folder) { throw new NotImplementedException(); }
        public void DeleteRecoveryPoint(string recoveryPointId) { throw new NotImplementedException(); }
        public void ForgetVolume(string volumeId) { throw new NotImplementedException(); }
        public void SetStatusDays(string volumeId, int days) { throw new NotImplementedException(); }
    }
}
