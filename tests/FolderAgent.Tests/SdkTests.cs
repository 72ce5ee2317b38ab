/*
 * Checks the SDK tree objects. A nested monitor must survive ToXML and ToTreeObject with its
 * settings, rules and children intact. ShallowClone must copy settings but not children. Each
 * type's child type and child counts must come from its attributes. The assembly attribute below
 * turns off parallel runs for every test class.
 */
using System;
using SDK;
using Xunit;

// Tests set the one config folder (SDK.Paths.ConfigDirectoryPath), so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FolderAgent.Tests
{
    public class SdkTests
    {
        [Fact]
        public void MonitorTreeGoesToXmlAndBackUnchanged()
        {
            // The tree includes nested children, a Rules object, an Interval and a content type
            // containing a semicolon, so each kind of property makes the trip.
            var rules = new Rules { MatchAll = false };
            rules.Conditions.Add(new Rule { Variable = "path", Operator = "iends_with", Value = ".pdf" });
            var ifAction = new If.If { Rules = rules };
            var then = new ActionList.ActionList { Title = "Then" };
            then.Children.Add(new ProxyTreeObject(new LogMessage.LogMessage { Message = "{{ path }}" }));
            ifAction.Children.Add(new ProxyTreeObject(then));
            ifAction.Children.Add(new ProxyTreeObject(new ActionList.ActionList { Title = "Else" }));
            var decision = new Decision.Decision();
            decision.Children.Add(new ProxyTreeObject(new Sleep.Sleep { Time = new Interval(2, Interval.UnitOfMeasure.Minutes) }));
            var mail = new SendMail.SendMail { To = "a@example.com", Subject = "{{ path | filename }}" };
            mail.Children.Add(new ProxyTreeObject(new FolderAttachment.FolderAttachment { Folder = "/tmp/out", FilesToMatch = "*.txt", ContentType = "text/plain; charset=utf-8" }));
            var monitor = new FolderMonitor.FolderMonitor { Folder = "/tmp/in", FilesToIgnore = "*.tmp" };
            monitor.Children.Add(new ProxyTreeObject(ifAction));
            monitor.Children.Add(new ProxyTreeObject(decision));
            monitor.Children.Add(new ProxyTreeObject(mail));

            // ToXML followed by ToTreeObject rebuilds the tree, and the cast works because the
            // root keeps its type.
            var back = (FolderMonitor.FolderMonitor)monitor.ToXML().ToTreeObject();

            // A Children list left null comes back empty; after that each trip gives the same XML.
            Assert.Equal(back.ToXML(), back.ToXML().ToTreeObject().ToXML());
            Assert.Equal("*.tmp", back.FilesToIgnore);
            // The Guid travels in the XML, so the copy keeps the monitor's identity.
            Assert.Equal(monitor.Guid, back.Guid);
            var backIf = (If.If)back.Children[0].Child;
            Assert.Equal("Else", backIf.Children[1].Title);
            Assert.Equal("iends_with", backIf.Rules.Conditions[0].Operator);
            // Children[1] is the Decision and its first child is the Sleep; 2 minutes read back as
            // 120000 milliseconds.
            Assert.Equal(120000, ((Sleep.Sleep)back.Children[1].Children[0].Child).Time.MillisecondsToWait());
            Assert.Equal("text/plain; charset=utf-8", ((FolderAttachment.FolderAttachment)back.Children[2].Children[0].Child).ContentType);
        }

        [Fact]
        public void ShallowCloneKeepsSettingsButNotChildren()
        {
            var monitor = new FolderMonitor.FolderMonitor { Folder = "/tmp/in" };
            monitor.Children.Add(new ProxyTreeObject(new LogMessage.LogMessage()));

            // The clone starts with an empty Children list, while the original keeps its single
            // child.
            var clone = (FolderMonitor.FolderMonitor)monitor.ShallowClone();

            Assert.Equal("/tmp/in", clone.Folder);
            Assert.Empty(clone.Children);
            Assert.Single(monitor.Children);
        }

        /// <summary>
        /// int.MaxValue stands for no upper limit, and If takes exactly two children, the Then and
        /// Else lists seen elsewhere.
        /// </summary>
        [Theory]
        [InlineData(typeof(FolderMonitor.FolderMonitor), TreeObjectChildType.Actions, 0, int.MaxValue)]
        [InlineData(typeof(If.If), TreeObjectChildType.Actions, 2, 2)]
        [InlineData(typeof(Decision.Decision), TreeObjectChildType.Actions, 0, int.MaxValue)]
        [InlineData(typeof(SendMail.SendMail), TreeObjectChildType.Attachments, 0, int.MaxValue)]
        [InlineData(typeof(Compress.Compress), TreeObjectChildType.Attachments, 0, int.MaxValue)]
        [InlineData(typeof(LogMessage.LogMessage), TreeObjectChildType.NoChildren, 0, 0)]
        [InlineData(typeof(FolderAttachment.FolderAttachment), TreeObjectChildType.NoChildren, 0, int.MaxValue)]
        public void ChildTypeAndCountsComeFromTheAttributes(Type type, TreeObjectChildType childType, int minimum, int maximum)
        {
            // Activator needs a public parameterless constructor on every type listed.
            var treeObject = (ITreeObject)Activator.CreateInstance(type);

            Assert.Equal(childType, treeObject.GetChildType());
            Assert.Equal(minimum, treeObject.GetMinimumChildCount());
            Assert.Equal(maximum, treeObject.GetMaximumChildCount());
        }
    }
}
