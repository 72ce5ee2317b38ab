/*
 * Speaks the Text property aloud with the System.Speech synthesizer after Template.Merge fills it
 * from the run's scope. Run logs a message and returns without speaking when
 * WindowsServiceInstaller reports an installed service. WaitForSpeechToFinish selects between a
 * blocking Speak and a SpeakAsync call that returns at once.
 */
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Speech.Synthesis;
using Cane;
using SDK;
using SDK.Attributes;
using SDK.TypeEditors;

namespace SayText
{
    [Description("Read text using speech synthesis."), DisplayName("Say Text"), TabGroup("Media")]
    public class SayText : IAction, ITreeObject
    {
        [XmlAttribute]
        [Description("Text to read.")]
        [DefaultValue("The file {{ path  | fileName }} has been {% if is_new %}created{% else %}modified{% endif %}.")]
        [Editor(typeof(TemplateTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string Text { get; set; }

        [XmlAttribute]
        [Description("Change the title to help document your project.")]
        [Browsable(true), Category("Description"), DefaultValue("Say Text")]
        public string Title { get; set; }

        [XmlAttribute]
        [Description("Wait for speech to finish before moving to next action.")]
        [Browsable(true), DefaultValue(true)]
        [DisplayName("Wait For Finish")]
        public bool WaitForSpeechToFinish { get; set; }

        /// <summary>
        /// XmlIgnore keeps Children out of the serialized XML.
        /// </summary>
        [XmlIgnore, Browsable(false)]
        public List<ProxyTreeObject> Children { get; set; }

        [Browsable(false)]
        public Image Icon => Properties.Resources.SayText;

        public SayText()
        {
            Initialiser.InitialisePropertiesFromDefaultValues(this);
        }

        public void Run(IContext scope)
        {
            // This check comes before merging, so no template work is done when the service is
            // installed.
            if (WindowsServiceInstaller.IsServiceInstalled())
            {
                Logger.LogMessage("The Speak Text action is not available when running Folder Agent as a Windows service.", false);
                return;
            }

            Logger.LogMessage("Speaking", false);

            // Placeholders such as path and is_new in the default Text are filled from scope here.
            var text = Template.Merge(scope, Text);

            if (WaitForSpeechToFinish)
            {
                // Speak blocks until speech ends, so the using block disposes the synthesizer only
                // afterwards.
                using (SpeechSynthesizer synth = new SpeechSynthesizer())
                {
                    synth.Speak(text);
                }
            }
            else
            {   
                // SpeakAsync returns at once, so Run ends while speech plays.
                SpeechSynthesizer synth = new SpeechSynthesizer();
                synth.SpeakAsync(text);
            }
        }
    }
}
