/*
 * Pauses a run for a configurable interval: a new instance defaults to five seconds and the title
 * "Sleep", and Run logs the pause, then blocks the calling thread.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Xml.Serialization;
using Sleep.Properties;
using SDK;
using SDK.Attributes;
using System.Threading;
using SDK.TypeEditors;
using Cane;

namespace Sleep
{
    [TabGroup("Advanced")]
    [DisplayName("Sleep")]
    [Description("Wait for a fixed period.")]
    public class Sleep : IAction, ITreeObject
    {
        #region Properties

        [DefaultInterval("5 Seconds")]
        [DisplayName("Time")]
        [Description("Time to sleep.")]
        [Category("Settings")]
        [Editor(typeof(IntervalTypeEditor), typeof(UITypeEditor))]
        public Interval Time { get; set; }

        #endregion

        #region Constructor

        public Sleep()
        {
            Title = "Sleep";
            // Matches the DefaultInterval attribute, so a fresh instance and the editor's default
            // agree.
            Time = new Interval(5, Interval.UnitOfMeasure.Seconds);
        }

        #endregion

        #region ITreeObject Members

        /// <summary>
        /// Kept out of XML and the property grid; the constructor leaves it null.
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        public List<ProxyTreeObject> Children { get; set; }

        [XmlAttribute]
        [DefaultValue("Sleep")]
        [Browsable(true)]
        [Description("Change the title of the action.")]
        [Category("Description")]
        public string Title { get; set; }

        [Browsable(false)]
        public System.Drawing.Image Icon { get { return Resources.Sleep; } }

        #endregion

        #region IAction Members
        /// <summary>
        /// The scope argument is not read.
        /// </summary>
        public void Run(IContext scope)
        {
            Logger.LogMessage("Pausing for " + Time, false);
            // Blocks the thread running this action for the whole interval, with no check for
            // cancellation while it waits.
            Thread.Sleep(Time.MillisecondsToWait());
        }
        #endregion
    }
}
