/*
 * Collects text sent to it, for example by a trace listener, as a list of lines that a bound view
 * can show, raising Messages change notifications under a lock. Write and WriteLine split input on
 * newline characters and join a fragment onto the last line when the previous call did not end
 * one. Old lines are dropped from the front once MaxLine is exceeded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;

namespace UtilityLib
{
    public class TracingWriter : System.IO.TextWriter, INotifyPropertyChanged
    {
        private List<string> _messages = new List<string>();
        private Visibility _visibility = Visibility.Hidden;
        
        private bool _newLine;
        private int _maxLine = 2000;

        private object _messagesLock = new object();

        /// <summary>
        /// Returns a copy taken under the lock, so readers never see the list while a write is
        /// changing it.
        /// </summary>
        public List<string> Messages
        {
            get
            {
                lock (_messagesLock)
                {
                    return _messages.ToList();
                }
            }
        }

        public Visibility Visibility { get { return _visibility; } set { if (_visibility != value) { _visibility = value; OnPropertyChanged("Visibility"); } } }
        /// <summary>
        /// Any negative value is stored as -1, which disables trimming.
        /// </summary>
        public int MaxLine { get { return _maxLine; } set { if (value < 0) value = -1; if (_maxLine != value) { _maxLine = value; OnPropertyChanged("MaxLine"); } } }

        public override void Write(string value)
        {
            lock (_messagesLock)
            {
                string[] lines = (value ?? "").Split('\n');
                int index = 0;

                // Example: Write("ab") then Write("c\nd") leaves the lines "abc" and "d", since
                // the previous call did not set _newLine.
                if (!_newLine && _messages.Count > 0)
                {
                    _messages[_messages.Count - 1] += lines[0];
                    index = 1;
                }

                _messages.AddRange(lines.Skip(index).Take(lines.Count() - index));
                OnPropertyChanged("Messages");

                _newLine = false;

                // With MaxLine at 2000 and 2003 lines held, the first 3 are removed.
                if (MaxLine >= 0 && MaxLine < _messages.Count)
                {
                    _messages.RemoveRange(0, _messages.Count - MaxLine);
                }
            }
        }

        public override void WriteLine(string value)
        {
            lock (_messagesLock)
            {
                string[] lines = (value ?? "").Split('\n');
                int index = 0;

                if (!_newLine && _messages.Count > 0)
                {
                    _messages[_messages.Count - 1] += lines[0];
                    index = 1;
                }

                _messages.AddRange(lines.Skip(index).Take(lines.Count() - index));
                OnPropertyChanged("Messages");

                // Only a flag is set here; the next write starts a new entry rather than an empty
                // line being added now.
                _newLine = true;

                if (MaxLine >= 0 && MaxLine < _messages.Count)
                {
                    _messages.RemoveRange(0, _messages.Count - MaxLine);
                }
            }
        }

        public override void Write(char value)
        {
            Write(value.ToString());
        }

        public override void WriteLine()
        {
            WriteLine("");
        }

        public override Encoding Encoding
        {
            get { return Encoding.ASCII; }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
