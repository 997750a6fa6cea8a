/*
 * Unit checks for screen-control plans parsed from XML, for the XML round trip and delta of
 * SystemInformation, and for reading the fields of a SOAP fault's detail. xUnit creates a fresh
 * class instance for each test, and Dispose tears down its temporary folders and the Settings
 * static state.
 */
using System;
using System.IO;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Serialization;
using DrariRen.DraveVo.MiddleLayer.Common;
using Xunit;

namespace DrariRen.DraveVo.Tests
{
    public class ScreenAndSystemTests : IDisposable
    {
        private readonly StaticState m_State = new StaticState(typeof(Settings));
        private readonly TestFolders m_Folders = new TestFolders();

        public void Dispose()
        {
            m_Folders.Dispose();
            m_State.Dispose();
        }

        /// <summary>
        /// Parses a fragment and returns its root element, the form the config constructors take.
        /// </summary>
        private static XmlNode Node(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc.DocumentElement;
        }

        [Fact]
        public void ScreenControlPlanGivesTheNextOnAndOffCommands()
        {
            DateTime day = DateTime.Today.AddDays(2);
            // The days attribute is a bitmask with bit n for DayOfWeek n. For a Thursday two days
            // ahead it is 1 << 4 = 16, so the plan runs on that day only.
            ScreenControlConfig config = new ScreenControlConfig(Node(
                "<screencontrol type=\"simple\"><screencontrolplan on=\"03:00:30\" duration=\"60\" days=\"" + (1 << (int)day.DayOfWeek) + "\"/></screencontrol>"));

            // a plan that ran earlier this week is followed by an immediate off
            ScheduledCommand command = config.GetNextCommand();
            if (command.Command == ScreenCommand.Off && command.CommandTime <= DateTime.Now)
                command = config.GetNextCommand();
            Assert.Equal(ScreenCommand.On, command.Command);
            // The On lands at 03:00 on the plan's day even though the attribute says 03:00:30, and
            // the Off lands an hour later at 04:00:59.
            Assert.Equal(day.AddHours(3), command.CommandTime);
            command = config.GetNextCommand();
            Assert.Equal(ScreenCommand.Off, command.Command);
            Assert.Equal(day.AddHours(4).AddSeconds(59), command.CommandTime);

            // no plan leaves the screen on
            ScreenControlConfig alwaysOn = new ScreenControlConfig(Node("<screencontrol type=\"rs232\"/>"));
            // An rs232 config with no plan queues a single On and then returns null.
            Assert.Equal(ScreenCommand.On, alwaysOn.GetNextCommand().Command);
            Assert.Null(alwaysOn.GetNextCommand());

            // error paths: bad on time, duration or days
            Assert.ThrowsAny<Exception>(() => new ScreenControlConfig(Node("<screencontrol><screencontrolplan on=\"25:61\" duration=\"60\" days=\"127\"/></screencontrol>")));
            Assert.ThrowsAny<Exception>(() => new ScreenControlPlan(Node("<screencontrolplan on=\"03:00\" duration=\"an hour\" days=\"127\"/>")));
            Assert.ThrowsAny<Exception>(() => new ScreenControlPlan(Node("<screencontrolplan on=\"03:00\" duration=\"60\" days=\"weekdays\"/>")));
        }

        [Fact]
        public void SystemInformationDeltaAndXmlRoundTrip()
        {
            // The test later reads back a listing of the Config folder, and this file must be its
            // only entry.
            m_Folders.Write("Config/config.xml", "<Application/>");
            SystemInformation before = new SystemInformation();
            before.Hardware.Processors.Add(new SystemInformation.HardwareInfo.ProcessorInfo("cpu", "2000"));
            before.Hardware.Memory.TotalBytes = "1024";
            before.Hardware.Drives.Add(new SystemInformation.HardwareInfo.DriveInfo("C:", 100, 50, "NTFS", "Fixed"));
            before.Software.OperatingSystem = new SystemInformation.SoftwareInfo.OperatingSystemInfo("os", "1.0");
            before.Software.DotNetFramework.Version = "4.8";

            XmlSerializer xml = new XmlSerializer(typeof(SystemInformation));
            StringWriter text = new StringWriter();
            xml.Serialize(text, before);
            // Serializing and deserializing through XmlSerializer lets the assertions below check
            // that the filled-in values survive the XML form.
            SystemInformation after = (SystemInformation)xml.Deserialize(new StringReader(text.ToString()));

            Assert.Equal("cpu", after.Hardware.Processors[0].Name);
            Assert.Equal(50, after.Hardware.Drives[0].AvailableBytes);
            Assert.Equal("config.xml", Assert.Single(after.FileSystem.ConfigDirectory.Files).Name);
            // Comparing two equal snapshots gives empty lists and null strings.
            SystemInformation unchanged = SystemInformation.GetDelta(before, after);
            Assert.Empty(unchanged.Hardware.Processors);
            Assert.Empty(unchanged.Hardware.Drives);
            Assert.Null(unchanged.Hardware.Memory.TotalBytes);
            Assert.Null(unchanged.Software.OperatingSystem.Version);

            after.Hardware.Drives[0].AvailableBytes = 40;
            after.Hardware.Memory.TotalBytes = "2048";
            after.Software.OperatingSystem.Version = "1.1";
            SystemInformation delta = SystemInformation.GetDelta(before, after);
            // The delta keeps only the drive whose free space changed, together with its new
            // value.
            Assert.Equal(40, Assert.Single(delta.Hardware.Drives).AvailableBytes);
            Assert.Equal("2048", delta.Hardware.Memory.TotalBytes);
            // The operating system keeps its unchanged Name beside the changed Version. Untouched
            // parts, such as the processors and the framework version, stay empty or null.
            Assert.Equal("os", delta.Software.OperatingSystem.Name);
            Assert.Empty(delta.Hardware.Processors);
            Assert.Null(delta.Software.DotNetFramework.Version);
        }

        [Fact]
        public void SoapFaultDetailIsRead()
        {
            // The detail holds a namespaced Error element whose four children carry the number,
            // source, message and exception text.
            XmlNode detail = Node("<detail><d:Error xmlns:d=\"http://www.dravevo.example/\"><d:ErrorNumber>42</d:ErrorNumber>" +
                "<d:ErrorSource>Server</d:ErrorSource><d:ErrorMessage>Unknown player</d:ErrorMessage><d:ErrorException>none</d:ErrorException></d:Error></detail>");
            SoapException fault = new SoapException("fault", SoapException.ServerFaultCode, "", detail);

            SoapExceptionReader reader = new SoapExceptionReader(fault);

            Assert.Equal("42", reader.ErrorNumber);
            Assert.Equal("Server", reader.ErrorSource);
            Assert.Equal("Unknown player", reader.ErrorMessage);
            Assert.Equal("none", reader.ErrorException);
            // A fault without a detail gives empty strings rather than failing.
            SoapExceptionReader other = new SoapExceptionReader(new SoapException("fault", SoapException.ClientFaultCode));
            Assert.Equal(string.Empty, other.ErrorNumber);
            Assert.Same(fault, reader.OriginalException);
        }
    }
}
