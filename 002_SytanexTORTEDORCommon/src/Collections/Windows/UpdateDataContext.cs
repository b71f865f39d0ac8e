using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Sytanex.Logging;
using Sytanex.TORTEDOR.EventsArgs.Events;
using Sytanex.TORTEDOR.Services.Config;

namespace Sytanex.TORTEDOR.Collections.Windows
{
    /// <summary>
    /// The update window: downloads the offered update into the roaming data folder and shows how
    /// far it got.
    /// </summary>
    public class UpdateDataContext : INotifyPropertyChanged
    {
        private readonly UpdateInfoEventArg _updateInfo;
        private readonly WebClient _client = new WebClient();
        private int _progress;

        public UpdateDataContext(UpdateInfoEventArg updateInfo)
        {
            _updateInfo = updateInfo;
            _client.DownloadProgressChanged += (sender, e) => Progress = e.ProgressPercentage;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The share downloaded, in percent.</summary>
        public int Progress
        {
            get { return _progress; }
            private set
            {
                _progress = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Progress)));
            }
        }

        /// <summary>The file the update is downloaded to.</summary>
        private string FilePath
        {
            get { return Path.Combine(ApplicationConfigurationService.Current.RoamDataDir, Path.GetFileName(new Uri(_updateInfo.Url).LocalPath)); }
        }

        /// <summary>Downloads the update; a failure or a cancel is logged.</summary>
        public async Task DownloadUpdate()
        {
            try
            {
                System.IO.Directory.CreateDirectory(ApplicationConfigurationService.Current.RoamDataDir);
                await _client.DownloadFileTaskAsync(new Uri(_updateInfo.Url), FilePath);
                Progress = 100;
            }
            catch (WebException ex)
            {
                Logger.Log("The update " + _updateInfo.Url + " was not downloaded: " + ex.Message, Logger.LEVEL.ERROR);
            }
        }

        public void CancelDownload()
        {
            _client.CancelAsync();
        }
    }
}
