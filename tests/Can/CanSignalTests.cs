/*
 * Checks how CAN frames expand into decoded signal rows. Each test opens a hidden CAN session
 * through ControlSession, plays it and sends frames. It then expands every frame row and compares
 * the child rows' name, value, bit length and icon against values decoded through the CAN
 * configuration. The tests cover Intel and Motorola layouts, multiplexed signals, a too short
 * payload, an identifier absent from the configuration, a message whose layout fails, and J1939
 * matching of extended identifiers.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using torneTec.BusNavigator.Monitoring.DataService.Data;
using Xunit;

namespace Tests.Can
{
    [Collection("Can")]
    public class CanSignalTests
    {
        /// <summary>Expands every frame row (bottom up) and returns each frame's signals as "name|value|bits|icon".</summary>
        private static List<List<string>> ExpandAll(ControlSession s)
        {
            // This snapshot is taken once, before any expansion. Expanding row i inserts its
            // children below it and shifts only later rows, so walking from the last index down
            // keeps every index not yet visited valid.
            var lines = s.Lines();
            for (int i = lines.Count - 1; i >= 0; i--)
                if (lines[i].IsExpandable)
                    s.Kernel.Expand(i);
            // A frame with no signals still opens a group, so the result keeps one list per frame
            // row and can be indexed by send order.
            var result = new List<List<string>>();
            foreach (var l in s.Lines())
            {
                // Child rows reuse the frame columns of ControlSession.CanColumns: index 1 (Name)
                // holds the signal name, 3 (RawBytes) its value and 2 (DataLengthCode) its bit
                // length. The join puts them in the order name, value, bits, icon.
                if (l.Level == 0)
                    result.Add(new List<string>());
                else
                    result.Last().Add(string.Join("|", l.Values[1].Trim(), l.Values[3].Trim(), l.Values[2].Trim(), l.IconName));
            }
            return result;
        }

        [Fact]
        public void KnownFramesExpandToTheirDecodedSignals()
        {
            using (var s = ControlSession.Can(100))
            {
                // The controller must be started before frames are sent, or the free view shows
                // nothing new.
                s.Play();
                // All six frames go in one batch, and Frame gives each a later timestamp, so
                // signals[0] to signals[5] follow this send order.
                s.Send(
                    s.Frame(0x100, 0x80, 0x0C, 0x64, 0x02, 0xD8, 0x0F, 0x00, 0x00),   // Intel, offset, value text, signed
                    s.Frame(0x200, 0x14, 0x82, 0x00, 0x15, 0x10, 0x27, 0x00, 0x00),   // three Motorola layouts
                    s.Frame(0x300, 0x01, 0x38, 0x31),                                 // multiplexor mode 1
                    s.Frame(0x300, 0x02, 0xF5, 0x05),                                 // multiplexor mode 2
                    s.Frame(0x100, 0x80, 0x0C),                                       // payload too short
                    s.Frame(0x123, 0xDE, 0xAD));                                      // not in the configuration

                var signals = ExpandAll(s);

                Assert.Equal(new[]
                {
                    "EngineSpeed|800 rpm|16|SIG.CAN.Default.RX.None",
                    "CoolantTemp|60 degC|8|SIG.CAN.Default.RX.None",
                    "EngineState|2 , Running|2|SIG.CAN.Default.RX.None",
                    "Torque|-20 Nm|12|SIG.CAN.Default.RX.None"
                }, signals[0]);
                // The Motorola rows are compared without their icon: the text up to the last '|'
                // keeps name, value and bits.
                Assert.Equal(new[] { "VehicleSpeed|52.5 km/h|16", "WheelAngle|2.1 deg|12", "Odometer|105856 km|24" },
                    signals[1].Select(x => x.Substring(0, x.LastIndexOf('|'))));
                // In mode 1 only the signals that belong to that mode get a value; the other
                // mode-dependent signal shows "---", and the multiplexor has its own icon.
                Assert.Equal(new[]
                {
                    "Channel|1|8|SIG.CAN.Default.RX.Multiplexor",
                    "Voltage|12.6 V|16|SIG.CAN.Default.RX.ModeDependent",
                    "Current|---|16|SIG.CAN.Default.RX.ModeDependent"
                }, signals[2]);
                // Take(2) keeps name and value only.
                Assert.Equal(new[] { "Channel|2", "Voltage|---", "Current|15.25 A" },
                    signals[3].Select(x => string.Join("|", x.Split('|').Take(2))));
                // Only the speed lies within the two bytes; the others are invalid.
                Assert.Equal(new[] { "800 rpm", "---", "---", "---" }, signals[4].Select(x => x.Split('|')[1]));
                // The unknown identifier 0x123 gets a frame row but no signal rows.
                Assert.Empty(signals[5]);
                // After ExpandAll the last line is that 0x123 frame row, which offers no
                // expansion.
                Assert.False(s.Lines().Last().IsExpandable);
                // Frame rows carry a frame-type icon, unlike the SIG icons of signal rows.
                Assert.Equal("CAN.Default.RX.CAN_DATA", s.Lines()[0].IconName);
            }
        }

        [Fact]
        public void AMessageTheCodingLibraryCannotLayOutHasNoSignalRows()
        {
            // This writes a copy of the sample configuration into a fresh temp directory, with
            // message 0x400 inserted just before 0x300. Its only signal is 70 bits long, more than
            // the 64 bits of an eight-byte payload.
            string configuration = ControlSession.TempFile("config.xml");
            File.WriteAllText(configuration, File.ReadAllText(ControlSession.Sample("can", "config.xml")).Replace("<CanMessage id=\"0x300\"",
                "<CanMessage id=\"0x400\" name=\"Broken\"><Signal name=\"TooLong\" startBit=\"0\" length=\"70\" /></CanMessage><CanMessage id=\"0x300\""));
            // false leaves J1939 decoding off; the edited file replaces the sample configuration.
            using (var s = ControlSession.Can(100, false, configuration))
            {
                s.Play();
                s.Send(s.Frame(0x400, 1, 2, 3, 4, 5, 6, 7, 8), s.Frame(0x100, 0x80, 0x0C));

                // The broken message still takes its name from the configuration; the second frame
                // is the short 0x100 frame.
                Assert.Equal(new[] { "Broken", "EngineData" }, s.Column(torneTec.BusNavigator.Monitoring.DataService.Generated.Property.Name));
                Assert.False(s.Lines()[0].IsExpandable);
                // The broken frame yields no signal rows, while the short 0x100 frame still lists
                // its four signals.
                Assert.Equal(new[] { 0, 4 }, ExpandAll(s).Select(f => f.Count));
            }
        }

        [Theory]
        [InlineData(true, "CruiseControlVehicleSpeed")]
        [InlineData(false, "---")]
        public void J1939NamesExtendedFramesByTheirParameterGroup(bool j1939, string name)
        {
            // With J1939 on, the extended identifier matches the configured message by parameter
            // group despite the other priority and source address; with it off, nothing matches,
            // so the name is "---" and there are no signal rows.
            using (var s = ControlSession.Can(100, j1939))
            {
                s.Play();
                // PGN 0xFEF1 with another priority and source address than the configured 0x18FEF100.
                s.Send(s.Frame(0x0CFEF117, 0xFF, 0x00, 0x32, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF));

                // Column 1 of a row is the Name column.
                Assert.Equal(name, s.Rows()[0][1]);
                Assert.Equal(j1939 ? new[] { "WheelBasedSpeed|50 km/h|16|SIG.CAN.Default.RX.None" } : new string[0], ExpandAll(s)[0]);
            }
        }
    }
}
