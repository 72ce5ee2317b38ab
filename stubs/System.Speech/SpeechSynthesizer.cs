// Stand-in for System.Speech (not in Mono): SpeechSynthesizer hands the text to Debian's espeak-ng,
// which speaks it on the sound card, or writes it to the wave file named by the SPEECH_WAVE_FILE
// environment variable when that is set.
using System;
using System.Diagnostics;

namespace System.Speech.Synthesis
{
    public class SpeechSynthesizer : IDisposable
    {
        Process process;

        public void Speak(string textToSpeak)
        {
            Start(textToSpeak);
            process.WaitForExit();
            if (process.ExitCode != 0)
                throw new InvalidOperationException("espeak-ng exited with code " + process.ExitCode + ".");
        }

        public void SpeakAsync(string textToSpeak)
        {
            Start(textToSpeak);
        }

        void Start(string textToSpeak)
        {
            var waveFile = Environment.GetEnvironmentVariable("SPEECH_WAVE_FILE");
            process = Process.Start(new ProcessStartInfo
            {
                FileName = "espeak-ng",
                Arguments = string.IsNullOrEmpty(waveFile) ? "--stdin" : "--stdin -w \"" + waveFile + "\"",
                UseShellExecute = false,
                RedirectStandardInput = true,
                CreateNoWindow = true
            });
            process.StandardInput.Write(textToSpeak);
            process.StandardInput.Close();
        }

        // Stops speech that is still going on.
        public void Dispose()
        {
            if (process == null)
                return;
            if (!process.HasExited)
                process.Kill();
            process.Dispose();
        }
    }
}
