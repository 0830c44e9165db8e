/*
 * Sends UDS requests to SimulatedDiveComputer wrapped as the transports wrap them and reads the
 * replies with the project's response classes. Ask builds each frame and feeds it in two pieces,
 * checking that the simulator holds a partial frame and answers only once it is complete. Upload
 * and the download test follow the request, transfer data, transfer exit sequence, counting blocks
 * from 1. The refusal theory sends steps out of order or with bad values and checks the negative
 * response that comes back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DiveCANNetwork.DiveCAN;
using DiveCANNetwork.SLIP;
using DiveCANNetwork.UDS;
using DiveComputerSimulator;
using Xunit;

namespace ProjectTests.DiveCAN
{
    /// <summary>
    /// Each UDS request goes out as the transports send it (UDS message in a DiveCAN link message,
    /// SLIP-encoded) to the simulated dive computer, and its reply is read back with the
    /// project's response classes.
    /// </summary>
    public class DiveComputerTests
    {
        /// <summary>
        /// xUnit makes a new instance for every test, so each test starts with its own simulator
        /// and memory; the value written in one test is not seen by another.
        /// </summary>
        private readonly SimulatedDiveComputer _computer = new SimulatedDiveComputer();

        private byte[] Ask(UDSMessage request, int target = SimulatedDiveComputer.GATEWAY_ADDRESS)
        {
            // 0xFF is the sender's address; the simulator's reply must come back with source and
            // target swapped, as checked below.
            byte[] frame = SLIPUtil.Encode(new DiveCANLinkMessage(0xFF, target, DiveCANLinkMessage.MESSAGE_TYPE_UDS, request.DataGram).DataGram);
            // The first three bytes alone must produce no output; the remaining bytes complete the
            // frame and return the whole SLIP reply.
            Assert.Empty(_computer.Receive(frame.Take(3).ToArray()));
            DiveCANLinkMessage reply = DiveCANLinkMessage.Parse(SLIPUtil.Decode(_computer.Receive(frame.Skip(3).ToArray())));
            Assert.Equal(new[] { target, 0xFF }, new[] { reply.SourceAddress, reply.TargetAddress });
            return reply.Data;
        }

        /// <summary>
        /// Request upload, transfer data from block 1 until done(received), transfer exit.
        /// </summary>
        private byte[] Upload(int format, uint address, uint size, Func<List<byte>, bool> done)
        {
            // MaxBlockLength from the upload response bounds every data block that follows.
            uint maxBlockLength = RequestUploadResponse.Parse(Ask(new RequestUploadMessage(format, address, size))).MaxBlockLength;
            List<byte> received = new List<byte>();
            // done is checked before each request, so a predicate that already holds sends no
            // transfer data; the counter wraps with & 0xFF, going from 255 to 0.
            for (int counter = 1; !done(received); counter = (counter + 1) & 0xFF)
            {
                TransferDataResponse block = TransferDataResponse.Parse(Ask(new TransferDataMessage(counter)));
                Assert.Equal(counter, block.BlockCounter);
                // The block length counts the service id and the counter, so the data is 1 to
                // MaxBlockLength - 2 bytes; with a MaxBlockLength of 130 each block holds 1 to 128
                // bytes.
                Assert.InRange(block.Data.Length, 1, (int)maxBlockLength - 2);
                received.AddRange(block.Data);
            }
            Assert.NotNull(RequestTransferExitResponse.Parse(Ask(new RequestTransferExitMessage())));
            return received.ToArray();
        }

        [Theory]
        [InlineData(SimulatedDiveComputer.GATEWAY_ADDRESS, 0x8000, "01")]
        [InlineData(SimulatedDiveComputer.GATEWAY_ADDRESS, 0x8101, "01-54-6F-72")]
        [InlineData(SimulatedDiveComputer.BUS_ID, 0x8021, "01-00-00-00-00-00-00-0F-40")]
        [InlineData(SimulatedDiveComputer.BUS_ID, 0x8050, "0C-0D")]
        public void ReadDataByIdentifierAnswersTheDeviceRecords(int target, int identifier, string expectedStart)
        {
            ReadDataByIdentifierResponse response = ReadDataByIdentifierResponse.Parse(Ask(new ReadDataByIdentifierMessage(identifier), target));
            Assert.Equal(identifier, response.DataIdentifier);
            // Only the start of the records is compared, so a record longer than the expected
            // bytes still passes.
            Assert.StartsWith(expectedStart, BitConverter.ToString(response.DataRecords));
        }

        [Fact]
        public void WriteDataByIdentifierKeepsTheValue()
        {
            Assert.Equal(0x8012, WriteDataByIdentifierResponse.Parse(Ask(new WriteDataByIdentifierMessage(0x8012, new byte[] { 0x02 }))).DataIdentifier);
            // A read after the write returns exactly the one byte written.
            Assert.Equal(new byte[] { 0x02 }, ReadDataByIdentifierResponse.Parse(Ask(new ReadDataByIdentifierMessage(0x8012))).DataRecords);
        }

        [Fact]
        public void UploadReadsTheManifestPage()
        {
            // Format 0x00 uploads plain bytes, so the first 1536 bytes of memory come back
            // unchanged.
            byte[] page = Upload(0x00, 0, 1536, received => received.Count == 1536);
            Assert.Equal(_computer.Memory.Take(1536), page);
            Assert.Equal(new byte[] { 0xA5, 0xA5, 0x00, 0x01 }, page.Take(4));
        }

        [Fact]
        public void CompressedUploadEndsAtTheEndMarker()
        {
            // Format 0x10 returns a compressed stream; the transfer ends once the last byte
            // received is 0x00, which the decoding below treats as the end marker.
            byte[] compressed = Upload(0x10, 0, (uint)_computer.Memory.Length, received => received.Count > 0 && received[received.Count - 1] == 0x00);
            List<byte> expanded = new List<byte>();
            // A control byte of 0x80 or more is a run: its low seven bits count copies of the next
            // byte, and the step is 2; a smaller control byte n is followed by n literal bytes,
            // and the step is n + 1. For example 83 41 expands to 41 41 41, and 02 10 20 expands
            // to 10 20.
            for (int pos = 0; compressed[pos] != 0x00; pos += compressed[pos] >= 0x80 ? 2 : compressed[pos] + 1)
            {
                expanded.AddRange(compressed[pos] >= 0x80 ? Enumerable.Repeat(compressed[pos + 1], compressed[pos] & 0x7F) : compressed.Skip(pos + 1).Take(compressed[pos]));
            }
            // The expanded stream must equal the whole of memory, not just its first page.
            Assert.Equal(_computer.Memory, expanded);
        }

        [Fact]
        public void DownloadWritesIntoMemory()
        {
            // "firmware image " is 15 characters, so the image is 600 bytes.
            byte[] firmware = Encoding.ASCII.GetBytes(string.Concat(Enumerable.Repeat("firmware image ", 40)));
            uint maxBlockLength = RequestDownloadResponse.Parse(Ask(new RequestDownloadMessage(0x00, SimulatedDiveComputer.FIRMWARE_ADDRESS, (uint)firmware.Length))).MaxBlockLength;
            int blockData = (int)maxBlockLength - 2; // the block length counts the service id and the block counter
            // Blocks take blockData bytes each with counters 1, 2 and so on; the last block
            // carries whatever is left over.
            for (int pos = 0, counter = 1; pos < firmware.Length; pos += blockData, counter++)
            {
                byte[] block = firmware.Skip(pos).Take(blockData).ToArray();
                Assert.Equal(counter, TransferDataResponse.Parse(Ask(new TransferDataMessage(counter, block))).BlockCounter);
            }
            Assert.Equal(new byte[] { 0x00 }, RequestTransferExitResponse.Parse(Ask(new RequestTransferExitMessage())).ParamRecords);
            // Skip runs to the end of memory, so this holds only if memory ends exactly where the
            // image ends.
            Assert.Equal(firmware, _computer.Memory.Skip((int)SimulatedDiveComputer.FIRMWARE_ADDRESS));
        }

        [Theory]
        [InlineData("22-90-00", 0x22, 0x31)]
        [InlineData("36-01", 0x36, 0x24)]
        [InlineData("35-00-44-00-00-00-00-00-00-06-00|36-02", 0x36, 0x73)]
        [InlineData("35-00-44-00-FF-00-00-00-00-00-10", 0x35, 0x31)]
        [InlineData("34-00-44-00-00-00-00-00-00-00-10|36-01-01-02|37", 0x37, 0x24)]
        [InlineData("10-03", 0x10, 0x11)]
        public void RefusalsComeAsNegativeResponses(string requests, int serviceId, int responseCode)
        {
            // Requests split on '|' run in order on one simulator; only the last reply is checked,
            // and the earlier requests set up the state it refuses.
            byte[] reply = null;
            foreach (string request in requests.Split('|'))
            {
                // RawMessage sends the hex bytes as given, so bad identifiers, counters and
                // out-of-order steps reach the simulator unchanged.
                reply = Ask(new RawMessage(request.Split('-').Select(b => Convert.ToByte(b, 16)).ToArray()));
            }
            NegativeResponse negative = NegativeResponse.Parse(reply);
            Assert.Equal(new[] { serviceId, responseCode }, new[] { negative.RequestServiceId, negative.ResponseCode });
        }

        /// <summary>
        /// Sets DataGram directly so any byte sequence can be sent as a UDS message.
        /// </summary>
        private class RawMessage : UDSMessage
        {
            public RawMessage(byte[] dataGram)
            {
                DataGram = dataGram;
            }
        }
    }
}
