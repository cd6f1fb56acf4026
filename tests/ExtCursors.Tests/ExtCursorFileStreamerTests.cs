/*
 * Checks that ExtCursorFileStreamer keeps its cursor bytes through BinaryFormatter serialization.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Xunit;

namespace ExtCursors.Tests
{
    public class ExtCursorFileStreamerTests
    {
        private static ExtCursorFileStreamer RoundTrip(ExtCursorFileStreamer source)
        {
            using (MemoryStream buffer = new MemoryStream())
            {
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Serialize(buffer, source);
                // Rewinding is required, because Deserialize reads from the current position.
                buffer.Position = 0;
                return (ExtCursorFileStreamer)formatter.Deserialize(buffer);
            }
        }

        [Fact]
        public void StreamBytesSurviveSerializationAndEmptyDataComesBackEmpty()
        {
            MemoryStream data = new MemoryStream(new byte[] { 0, 0, 2, 0, 1, 0, 42 });
            // The stream starts at position 3, yet the streamer reads from the start, leaves the
            // position at 0 and stores all 7 bytes that ToArray returns.
            data.Position = 3;
            ExtCursorFileStreamer streamer = new ExtCursorFileStreamer(data);

            Assert.Equal(0, data.Position);
            Assert.Equal(data.ToArray(), RoundTrip(streamer).CursorData);
            // The parameterless streamer round-trips with an empty array rather than null.
            Assert.Empty(RoundTrip(new ExtCursorFileStreamer()).CursorData);
        }
    }
}
