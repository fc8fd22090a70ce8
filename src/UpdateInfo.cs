/*
 * Holds download progress and status text for data binding. Each setter stores the value and then
 * raises PropertyChanged with that property's name, so any bound view refreshes. The event is
 * raised even when the new value equals the old one.
 */
using System;
using System.ComponentModel;

namespace Updater
{
    /// <summary>
    /// 用于主界面更新的数据信息
    /// </summary>
    public class UpdateInfo : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private double progress;

        public double Progress
        {
            get { return progress; }
            set
            {
                progress = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Progress)));
            }
        }

        private string state;

        public string State
        {
            get { return state; }
            set
            {
                state = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(State)));
            }
        }

    }
}
