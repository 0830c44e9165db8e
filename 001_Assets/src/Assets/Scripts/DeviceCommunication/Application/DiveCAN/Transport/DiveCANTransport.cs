/*
 * Runs UDS-style services over a DiveCAN link as the tester: read and write data by identifier,
 * and memory download and upload. Every request goes through sendDCLinkMessage, which wraps the
 * datagram in a DiveCANLinkMessage, rewrites its length bytes in datagramHack, SLIP-encodes it and
 * sends it on the IDiveComputerDataLink. Replies are taken one frame at a time by the Expect
 * methods, which SLIP-decode the frame, parse the link message and switch on its first data byte
 * to choose the response type. Transfers go in lock step: a request, its reply, then one
 * TransferData exchange per block, then RequestTransferExit and its reply. The class keeps no
 * state, so each reply is simply the next frame the data link returns after the send.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using System.Threading.Tasks;
using System.Collections.Generic;
using DiveCANNetwork.UDS;
using Assets.Scripts.UDS;
using UnityEngine.UI;
using Assets.Scripts.DeviceCommunication.Application;
using Assets.Scripts.DeviceCommunication.DataLink;
using Assets.Scripts.DeviceCommunication.Helpers;
using DiveCANNetwork;
using DiveCANNetwork.DiveCAN;
using DiveCANNetwork.SLIP;
using static DiveCANNetwork.DiveCAN.DiveCANLinkMessage;


namespace Assets.Scripts.DeviceCommunication.Application.DiveCAN.Transport
{
    /// <summary>
    /// Results come back in one of three shapes: Success false with an ErrorCode and ErrorMessage
    /// for link, framing or parse failures; Success true with NegativeResponse set when the device
    /// refuses a service; or Success true with Response set. Callers must check NegativeResponse as
    /// well as Success, because a refusal is not reported as a failure.
    /// </summary>
    public class DiveCANTransport
    {
        #region Constants
        /// <summary>
        /// Used as the source address of every message this class sends.
        /// </summary>
        const int CLIENT_CAN_ID = 0xFF;

        // General errors:
        const int UPLOAD_REQUEST_PROBLEM = 1;
        /// <summary>
        /// These codes are reused across the groups below: 2, 3 and 4 each name more than one
        /// failure, and SLIP_ERROR is also 1. ErrorCode alone therefore does not tell which step
        /// failed; ErrorMessage does.
        /// </summary>
        const int NEGATIVE_RESPONSE_PARSE_FAIL = 2;
        const int RESPONSE_PARSE_FAIL = 5;

        // Expected response parse fails:
        const int REQUEST_UPLOAD_RESPONSE_PARSE_FAIL = 2;
        const int REQUEST_TRANSFER_EXIT_RESPONSE_PARSE_FAIL = 3;
        const int TRANSFER_RESPONSE_PARSE_FAIL = 4;
        const int RDBI_RESPONSE_PARSE_FAIL = 3;

        /// <summary>
        /// Returned by every Expect method when the first data byte of the reply matches none of
        /// the service codes that method handles.
        /// </summary>
        const int UNKNOWN_SERVICE = 4;

        public const int DATA_FORMAT_DEFAULT = 0x00;                // No compression
        /// <summary>
        /// UploadAsync compares this against a single received byte, so a compressed upload stops
        /// after a block whose last byte is zero.
        /// </summary>
        public const int END_OF_COMPRESSED_DATA = 0x0000;
        /// <summary>
        /// Only UploadAsync branches on this value, to choose its stop condition; DownloadAsync
        /// only passes dataFormat into the RequestDownload message.
        /// </summary>
        public const int DATA_FORMAT_COMPRESSED = 0x10;
        /// <summary>
        /// STANDARD_TIMEOUT_MS bounds each reply wait except the reply to RequestDownload, which
        /// gets DOWNLOAD_TIMEOUT_MS.
        /// </summary>
        const int STANDARD_TIMEOUT_MS = 5000;
        const int DOWNLOAD_TIMEOUT_MS = 10000;
        
        /// <summary>
        /// Set by decodeDiveCanResponse when SLIPUtil.Decode returns null for a received frame.
        /// </summary>
        public const int SLIP_ERROR = 1;
        #endregion

        #region As a Tester
        /// <summary>
        /// Sends one read-by-identifier request to targetAddress and waits for one reply. A send
        /// failure is returned at once and nothing is read; otherwise the result is whatever
        /// ExpectRdbiResponse makes of the next frame.
        /// </summary>
        public static async Task<DiveCANResponse<ReadDataByIdentifierResponse>> SendRDBIAsync(int targetAddress, int rdbiNumber, IDiveComputerDataLink dataLink)
        {
            var rdbiMessage = new ReadDataByIdentifierMessage(rdbiNumber);
            // The datagram is logged as uppercase hex with no separators, so the bytes 0x0A and
            // 0xFF show as 0AFF.
            LogManager.Trace("Sending rdbi request " + string.Join("", rdbiMessage.DataGram.Select(b => b.ToString("X2"))));

            // Every send in this class uses message type 0.
            DataLinkSendResult sendResult = await sendDCLinkMessage(CLIENT_CAN_ID, targetAddress, 0, rdbiMessage.DataGram, dataLink);

            if (!sendResult.Success)
            {
                return new DiveCANResponse<ReadDataByIdentifierResponse>().PropagateErrorFrom(sendResult);
            }

            // Reads only the next frame, so any other frame arriving first is reported as an
            // unexpected service or a parse failure rather than skipped.
            return await ExpectRdbiResponse(dataLink, STANDARD_TIMEOUT_MS);
        }

        /// <summary>
        /// Same send-then-read pattern as SendRDBIAsync, with data carried in the write request and
        /// the reply handled by ExpectWdbiResponse.
        /// </summary>
        public static async Task<DiveCANResponse<WriteDataByIdentifierResponse>> SendWDBIAsync(int targetAddress, int wdbiNumber, byte[] data, IDiveComputerDataLink dataLink)
        {
            var wdbiMessage = new WriteDataByIdentifierMessage(wdbiNumber, data);

            DataLinkSendResult sendResult = await sendDCLinkMessage(CLIENT_CAN_ID, targetAddress, 0, wdbiMessage.DataGram, dataLink);

            if (!sendResult.Success)
            {
                return new DiveCANResponse<WriteDataByIdentifierResponse>().PropagateErrorFrom(sendResult);
            }

            return await ExpectWdbiResponse(dataLink, STANDARD_TIMEOUT_MS);
        }

        /// <summary>
        /// Sends the write request and returns as soon as the data link reports the send; no reply
        /// is read here.
        /// </summary>
        public static async Task<DataLinkSendResult> SendWDBIWithoutResponseAsync(int targetAddress, int wdbiNumber, byte[] data, IDiveComputerDataLink dataLink)
        {
            var wdbiMessage = new WriteDataByIdentifierMessage(wdbiNumber, data);

            return await sendDCLinkMessage(CLIENT_CAN_ID, targetAddress, 0, wdbiMessage.DataGram, dataLink);
        }


        /// <summary>
        /// Writes dataBytes to the device at memAddress in three phases: RequestDownload with the
        /// total length, one TransferData message per block with a reply after each, then
        /// RequestTransferExit. Any failure or negative response stops the transfer at that point
        /// and returns at once. On success Response is true.
        /// </summary>
        public static async Task<DiveCANResponse<bool>> DownloadAsync(int targetAddress, int dataFormat, uint memAddress, byte[] dataBytes, IDiveComputerDataLink dataLink, EventHandler<TransferProgressEventArgs> onProgress)
        {
            // Only used for the elapsed-time log at the end.
            var downloadStart = DateTime.Now;
            RequestDownloadMessage requestDownloadMessage = new RequestDownloadMessage(dataFormat, memAddress, (uint)dataBytes.Length);
            DataLinkSendResult sendResult = await sendDCLinkMessage(CLIENT_CAN_ID, targetAddress, 0, requestDownloadMessage.DataGram, dataLink);

            if (!sendResult.Success)
            {
                return new DiveCANResponse<bool>().PropagateErrorFrom(sendResult);
            }

            // The reply to RequestDownload gets the longer DOWNLOAD_TIMEOUT_MS; every later reply
            // uses STANDARD_TIMEOUT_MS.
            var requestDownloadResponse = await ExpectRequestDownloadResponse(dataLink, DOWNLOAD_TIMEOUT_MS);
            if (!requestDownloadResponse.Success)
            {
                return new DiveCANResponse<bool>().PropagateErrorFrom(requestDownloadResponse);
            }

            // A refusal of the download is returned as Success true with the NegativeResponse
            // attached and no data is sent.
            if (requestDownloadResponse.NegativeResponse != null)
            {
                return new DiveCANResponse<bool>()
                {
                    Success = true,
                    NegativeResponse = requestDownloadResponse.NegativeResponse
                };
            }

            UnityEngine.Debug.Log("Transfer request response: " + JsonConvert.SerializeObject(requestDownloadResponse));

            // Set by the device in its RequestDownload reply and used as the limit for every block
            // in the loop below.
            var maxBlockLength = requestDownloadResponse.Response.MaxBlockLength;

            //Send blocks until we run out of data to send
            var totalBytesSent = 0;
            // Block numbering starts at 1 for the first TransferData message.
            var transferBlockCounter = 1;
            while (totalBytesSent < dataBytes.Length)
            {
                // MaxBlockLength counts the whole transfer data message, so each block is the
                // smaller of MaxBlockLength less its 2 header bytes and the bytes still left. For
                // example, 1000 bytes with a limit of 258 go as 256, 256, 256 and 232.
                var blockLength = (int)Math.Min(maxBlockLength - 2, dataBytes.Length - totalBytesSent);
                // Copies the block out into its own array for the TransferDataMessage; dataBytes
                // itself is left unchanged.
                var blocktoSend = new ArraySegment<byte>(dataBytes, totalBytesSent, blockLength).ToArray();

                TransferDataMessage transferDataMessage = new TransferDataMessage(transferBlockCounter, blocktoSend);
                DataLinkSendResult transferDataSendResult = await sendDCLinkMessage(CLIENT_CAN_ID, targetAddress, 0, transferDataMessage.DataGram, dataLink);

                if (!transferDataSendResult.Success)
                {
                    return new DiveCANResponse<bool>().PropagateErrorFrom(transferDataSendResult);
                }

                UnityEngine.Debug.Log($"Sent block {transferBlockCounter}");



                // Each block waits for its reply before the next is sent, so blocks never overlap
                // on the link.
                var transferDataResponse = await ExpectTransferDataResponse(dataLink, STANDARD_TIMEOUT_MS);

                if (!transferDataResponse.Success)
                {
                    return new DiveCANResponse<bool>().PropagateErrorFrom(transferDataResponse);
                }



                // A refusal in mid-transfer returns with only the blocks already acknowledged
                // written, and RequestTransferExit is not sent.
                if (transferDataResponse.NegativeResponse != null)
                {
                    return new DiveCANResponse<bool>()
                    {
                        NegativeResponse = transferDataResponse.NegativeResponse,
                        Success = true
                    };
                }

                // Counted only after the device has acknowledged the block, so progress never
                // includes a block that failed.
                totalBytesSent += blocktoSend.Length;

                // The progress event passes null as sender and 1 as its first argument, with bytes
                // sent so far and the total length.
                onProgress?.Invoke(null, new TransferProgressEventArgs(1, totalBytesSent, dataBytes.Length));

                // The counter wraps from 0xFF to 0x00, not back to 1: the 255th block is numbered
                // 0xFF, the 256th 0x00 and the 257th 0x01.
                if (transferBlockCounter == 0xFF)
                {
                    transferBlockCounter = 0x00;
                } else
                {
                    transferBlockCounter++;
                }
            }

            // Sent once every byte has been acknowledged; when dataBytes is empty the loop never
            // runs and this follows the RequestDownload reply at once.
            RequestTransferExitMessage requestTransferExitMessage = new RequestTransferExitMessage();
            DataLinkSendResult requestTransferExitSendResult = await sendDCLinkMessage(CLIENT_CAN_ID, targetAddress, 0, requestTransferExitMessage.DataGram, dataLink);

            if (!requestTransferExitSendResult.Success)
            {
                return new DiveCANResponse<bool>().PropagateErrorFrom(requestTransferExitSendResult);
            }

            // Only the Success flag of this reply is checked; its content and any NegativeResponse
            // in it are not inspected before reporting success.
            var transferExitResponse = await ExpectTransferExitResponse(dataLink, STANDARD_TIMEOUT_MS);

            if (!transferExitResponse.Success)
            {
                return new DiveCANResponse<bool>().PropagateErrorFrom(transferExitResponse);
            }

            UnityEngine.Debug.Log($"{DateTime.Now:HH:mm:ss.fff} Download to DC took {DateTime.Now - downloadStart} and sent {totalBytesSent} bytes. Expected to send {dataBytes.Length}");
            return new DiveCANResponse<bool>()
            {
                Success = true,
                Response = true
            };
        }

        /// <summary>
        /// Reads one frame and turns it into a RequestDownload reply or a NegativeResponse. Either
        /// parser returning null gives a failure, and any other first data byte gives
        /// UNKNOWN_SERVICE.
        /// </summary>
        private static async Task<DiveCANResponse<RequestDownloadResponse>> ExpectRequestDownloadResponse (IDiveComputerDataLink dataLink, int timeoutMs)
        {
            DataLinkReadResult<byte[]> readResult = await dataLink.readFrameAsync(timeoutMs);
            if (!readResult.Success)
            {
                return new DiveCANResponse<RequestDownloadResponse>().PropagateErrorFrom(readResult);
            }

            SlipDecodeResponse slipResponse = decodeDiveCanResponse(readResult.Data);
            if (!slipResponse.Success)
            {
                return new DiveCANResponse<RequestDownloadResponse>().PropagateErrorFrom(slipResponse);
            }

            DiveCANLinkMessage diveLinkMessage = DiveCANLinkMessage.Parse(slipResponse.Data);

            // The first byte of the link message's Data is the service code and picks the parser;
            // the parsers are handed the whole Data, including that byte.
            byte serviceCode = diveLinkMessage.Data[0];
            switch (serviceCode)
            {
                case NegativeResponse.SERVICE_CODE:
                    NegativeResponse negativeResponse = NegativeResponse.Parse(diveLinkMessage.Data);
                    if (negativeResponse == null)
                    {
                        return new DiveCANResponse<RequestDownloadResponse>
                        {
                            Success = false,
                            ErrorCode = NEGATIVE_RESPONSE_PARSE_FAIL,
                            ErrorMessage = "[DiveCANTransport] Error: Negative Response Parse fail."
                        };
                    }
                    return new DiveCANResponse<RequestDownloadResponse>
                    {
                        Success = true,
                        NegativeResponse = negativeResponse
                    };

                case RequestDownloadResponse.SERVICE_CODE:
                    DiveCANNetwork.UDS.RequestDownloadResponse requestDownloadResponse = RequestDownloadResponse.Parse(diveLinkMessage.Data);
                    if (requestDownloadResponse == null)
                    {
                        return new DiveCANResponse<RequestDownloadResponse>
                        {
                            Success = false,
                            ErrorCode = NEGATIVE_RESPONSE_PARSE_FAIL,
                            ErrorMessage = "[DiveCANTransport] RequestDownloadResponseMessage format incorrect."
                        };
                    }
                    return new DiveCANResponse<RequestDownloadResponse>
                    {
                        Success = true,
                        Response = requestDownloadResponse
                    };
            }

            return new DiveCANResponse<RequestDownloadResponse>
            {
                Success = false,
                ErrorCode = UNKNOWN_SERVICE,
                ErrorMessage = "[DiveCANTransport] Error: Unexpected ServiceMessage."
            };
        }


        /// <summary>
        /// Reads memSize bytes from the device at memAddress: RequestUpload, then repeated
        /// TransferData requests each answered by one block of data, then RequestTransferExit.
        /// Failures and refusals end the upload at once, as in DownloadAsync. On success Response
        /// holds the receive buffer.
        /// </summary>
        public static async Task<DiveCANResponse<byte[]>> UploadAsync(int targetAddress, int dataFormat, uint memAddress, uint memSize, IDiveComputerDataLink dataLink, EventHandler<TransferProgressEventArgs> onProgress)
        {
            var start = DateTime.Now;
            var requestUploadMessage = new RequestUploadMessage(dataFormat, memAddress, memSize);
            DataLinkSendResult sendResult = await sendDCLinkMessage(CLIENT_CAN_ID, targetAddress, 0, requestUploadMessage.DataGram, dataLink);

            if (!sendResult.Success)
            {
                return new DiveCANResponse<byte[]>().PropagateErrorFrom(sendResult);
            }

            // The reply to RequestUpload waits STANDARD_TIMEOUT_MS, unlike the download request
            // reply.
            var requestUploadResponse = await ExpectRequestUploadResponse(dataLink, STANDARD_TIMEOUT_MS);

            if (!requestUploadResponse.Success)
            {
                return new DiveCANResponse<byte[]>().PropagateErrorFrom(requestUploadResponse);
            }

            if(requestUploadResponse.NegativeResponse != null)
            {
                return new DiveCANResponse<byte[]>()
                {
                    Success = true,
                    NegativeResponse = requestUploadResponse.NegativeResponse
                };
            }

            // Read from the device's reply but not used by the loop below; block sizes come from
            // the TransferData replies.
            var maxBlockLength = requestUploadResponse.Response.MaxBlockLength;
            // The buffer holds up to twice memSize bytes, so compressed data may run past memSize;
            // a block that would pass the buffer's end stops the upload with
            // UPLOAD_REQUEST_PROBLEM.
            var receivedBytes = new byte[memSize * 2];
            var totalBytesReceived = 0;
            var transferBlockCounter = 1;
            // The stop test depends on dataFormat and reads totalBytesReceived and receivedBytes
            // each time it runs, so it sees the values from the latest block.
            Func<bool> whileFunc;
            switch (dataFormat)
            {
                case DATA_FORMAT_COMPRESSED:
                    // Keeps going until at least one byte has arrived and the last byte received
                    // is zero. For example, blocks ending 0x05 and then 0x00 make two requests and
                    // stop after the second.
                    whileFunc = () => (totalBytesReceived == 0) || (receivedBytes[totalBytesReceived - 1] != END_OF_COMPRESSED_DATA);
                    break;
                default:
                    // Uncompressed uploads stop once at least memSize bytes have arrived; a last
                    // block that overshoots is kept as long as it fits in the buffer.
                    whileFunc = () => totalBytesReceived < memSize;
                    break;
            }

            while (whileFunc())
            {
                // Built with only the block counter, so it asks for data rather than carrying any.
                TransferDataMessage transferDataMessage = new TransferDataMessage(transferBlockCounter);
                DataLinkSendResult transferSendResult = await sendDCLinkMessage(CLIENT_CAN_ID, targetAddress, 0, transferDataMessage.DataGram, dataLink);

                if (!transferSendResult.Success)
                {
                    return new DiveCANResponse<byte[]>().PropagateErrorFrom(transferSendResult);
                }

                var transferDataResponse = await ExpectTransferDataResponse(dataLink, STANDARD_TIMEOUT_MS);
                if (!transferDataResponse.Success)
                {
                    return new DiveCANResponse<byte[]>().PropagateErrorFrom(transferDataResponse);
                }

                if (transferDataResponse.NegativeResponse != null)
                {
                    return new DiveCANResponse<byte[]>()
                    {
                        NegativeResponse = transferDataResponse.NegativeResponse,
                        Success = true
                    };
                }

                var transferData = transferDataResponse.Response.Data;

                // Checks the space left in the buffer before copying, so CopyTo never runs past
                // its end.
                if (transferData.Length > receivedBytes.Length - totalBytesReceived)
                {
                    return new DiveCANResponse<byte[]>
                    {
                        Success = false,
                        ErrorCode = UPLOAD_REQUEST_PROBLEM,
                        ErrorMessage = "[DiveCANTransport] Error: Transfer data exceeds requested memory size."
                    };
                }

                // Copy transfer Data into receivedBytes, starting from receivedBytes[totalBytesReceived]
                transferData.CopyTo(receivedBytes, totalBytesReceived);

                totalBytesReceived += transferData.Length;
                // Progress passes -1 as its first argument and is measured against memSize, so a
                // compressed upload can report more bytes received than the total.
                onProgress?.Invoke(null, new TransferProgressEventArgs(-1, totalBytesReceived, (int)memSize));
                // Same wrap as in DownloadAsync: after 0xFF the next request is numbered 0x00.
                if (transferBlockCounter == 0xFF)
                {
                    transferBlockCounter = 0x00;
                } else
                {
                    transferBlockCounter++;
                }
            }

            // Sent only after the stop test has ended the loop.
            RequestTransferExitMessage requestTransferExitMessage = new RequestTransferExitMessage();
            DataLinkSendResult requestTransferExitSendResult = await sendDCLinkMessage(CLIENT_CAN_ID, targetAddress, 0, requestTransferExitMessage.DataGram, dataLink);

            if (!requestTransferExitSendResult.Success)
            {
                return new DiveCANResponse<byte[]>().PropagateErrorFrom(requestTransferExitSendResult);
            }




            var transferExitResponse = await ExpectTransferExitResponse(dataLink, STANDARD_TIMEOUT_MS);

            if (!transferExitResponse.Success)
            {
                return new DiveCANResponse<byte[]>().PropagateErrorFrom(transferExitResponse);
            }

            UnityEngine.Debug.Log($"{DateTime.Now:HH:mm:ss.fff} Upload from DC took {DateTime.Now - start} and got {totalBytesReceived} bytes. Expected {memSize}");

            // Returns the whole buffer of memSize * 2 bytes; bytes past totalBytesReceived stay
            // zero, so callers must know the real length from memSize or from the data itself.
            return new DiveCANResponse<byte[]>()
            {
                Success = true,
                Response = receivedBytes
            };
        }



        /// <summary>
        /// Waits for DC response to a RequestTransferExit Message and extracts the diveCanResponse
        /// </summary>
        /// <param name="dataLink"></param>
        /// <param name="timeoutMs"></param>
        private static async Task<DiveCANResponse<RequestTransferExitResponse>> ExpectTransferExitResponse(IDiveComputerDataLink dataLink, int timeoutMs)
        {
            DataLinkReadResult<byte[]> readResult = await dataLink.readFrameAsync(timeoutMs);

            if (!readResult.Success)
            {
                return new DiveCANResponse<RequestTransferExitResponse>().PropagateErrorFrom(readResult);
            }

            SlipDecodeResponse slipResponse = decodeDiveCanResponse(readResult.Data);

            if (!slipResponse.Success)
            {
                return new DiveCANResponse<RequestTransferExitResponse>().PropagateErrorFrom(slipResponse);
            }

            DiveCANLinkMessage diveLinkMessage = DiveCANLinkMessage.Parse(slipResponse.Data);

            byte serviceCode = diveLinkMessage.Data[0];
            // Only RequestTransferExitResponse is handled; a NegativeResponse here falls to the
            // default branch and comes back as a failure with UNKNOWN_SERVICE.
            switch (serviceCode)
            {
                case RequestTransferExitResponse.SERVICE_CODE:
                    RequestTransferExitResponse transferExitResponse = RequestTransferExitResponse.Parse(diveLinkMessage.Data);
                    if (transferExitResponse == null)
                    {
                        return new DiveCANResponse<RequestTransferExitResponse>
                        {
                            Success = false,
                            ErrorCode = REQUEST_TRANSFER_EXIT_RESPONSE_PARSE_FAIL,
                            ErrorMessage = "[DiveCANTransport] RequestTransferExitResponse format incorrect."
                        };
                    }
                    return new DiveCANResponse<RequestTransferExitResponse>
                    {
                        Success = true,
                        Response = transferExitResponse
                    };

                default:
                    return new DiveCANResponse<RequestTransferExitResponse>
                    {
                        Success = false,
                        ErrorCode = UNKNOWN_SERVICE,
                        ErrorMessage = "[DiveCANTransport] Error: Unexpected ServiceMessage."
                    };
            }
        }

        /// <summary>
        /// Reads one frame and returns either the parsed RequestUpload reply or a NegativeResponse,
        /// following the same pattern as ExpectRequestDownloadResponse.
        /// </summary>
        private static async Task<DiveCANResponse<RequestUploadResponse>> ExpectRequestUploadResponse(IDiveComputerDataLink dataLink, int timeoutMs)
        {
            DataLinkReadResult<byte[]> readResult = await dataLink.readFrameAsync(timeoutMs);

            if (!readResult.Success)
            {
                return new DiveCANResponse<RequestUploadResponse>().PropagateErrorFrom(readResult);
            }

            SlipDecodeResponse slipResponse = decodeDiveCanResponse(readResult.Data);

            if (!slipResponse.Success)
            {
                return new DiveCANResponse<RequestUploadResponse>().PropagateErrorFrom(slipResponse);
            }

            DiveCANLinkMessage diveLinkMessage = DiveCANLinkMessage.Parse(slipResponse.Data);

            byte serviceCode = diveLinkMessage.Data[0];
            switch (serviceCode)
            {
                case NegativeResponse.SERVICE_CODE:
                    NegativeResponse negativeResponse = NegativeResponse.Parse(diveLinkMessage.Data);
                    if (negativeResponse == null)
                    {
                        return new DiveCANResponse<RequestUploadResponse>
                        {
                            Success = false,
                            ErrorCode = NEGATIVE_RESPONSE_PARSE_FAIL,
                            ErrorMessage = "[DiveCANTransport] Error: Negative Response Parse fail."
                        };
                    }
                    return new DiveCANResponse<RequestUploadResponse>
                    {
                        Success = true,
                        NegativeResponse = negativeResponse
                    };

                case RequestUploadResponse.SERVICE_CODE:
                    RequestUploadResponse requestUploadResponse = RequestUploadResponse.Parse(diveLinkMessage.Data);
                    if (requestUploadResponse == null)
                    {
                        return new DiveCANResponse<RequestUploadResponse>
                        {
                            Success = false,
                            ErrorCode = REQUEST_UPLOAD_RESPONSE_PARSE_FAIL,
                            ErrorMessage = "[DiveCANTransport] RequestUploadResponseMessage format incorrect."
                        };
                    }
                    return new DiveCANResponse<RequestUploadResponse>
                    {
                        Success = true,
                        Response = requestUploadResponse
                    };
            }

            return new DiveCANResponse<RequestUploadResponse>
            {
                Success = false,
                ErrorCode = UNKNOWN_SERVICE,
                ErrorMessage = "[DiveCANTransport] Error: Unexpected ServiceMessage."
            };
        }


        /// <summary>
        /// Waits for DC response to a TransferData Message and extracts the diveCanResponse
        /// </summary>
        /// <param name="dataLink"></param>
        /// <param name="timeoutMs"></param>
        private static async Task<DiveCANResponse<TransferDataResponse>> ExpectTransferDataResponse(IDiveComputerDataLink dataLink, int timeoutMs)
        {
            DataLinkReadResult<byte[]> readResult = await dataLink.readFrameAsync(timeoutMs);
            if (!readResult.Success)
            {
                return new DiveCANResponse<TransferDataResponse>().PropagateErrorFrom(readResult);
            }

            SlipDecodeResponse slipResponse = decodeDiveCanResponse(readResult.Data);
            if (!slipResponse.Success)
            {
                return new DiveCANResponse<TransferDataResponse>().PropagateErrorFrom(slipResponse);
            }

            DiveCANLinkMessage diveLinkMessage = DiveCANLinkMessage.Parse(slipResponse.Data);

            // A link message that fails to parse is turned into a failed result here, before
            // Data[0] is read.
            if (diveLinkMessage == null)
            {
                return new DiveCANResponse<TransferDataResponse>()
                {
                    ErrorCode = NEGATIVE_RESPONSE_PARSE_FAIL,
                    ErrorMessage = "DiveCAN parse fail.",
                    Success = false
                };
            }

            byte serviceCode = diveLinkMessage.Data[0];

            switch (serviceCode)
            {
                // A valid reply carries the block in Response.Data, which UploadAsync copies out;
                // DownloadAsync only needs the reply to exist.
                case TransferDataResponse.SERVICE_CODE:
                    TransferDataResponse transferDataResponse = TransferDataResponse.Parse(diveLinkMessage.Data);
                    if (transferDataResponse == null)
                    {
                        UnityEngine.Debug.Log($"{DateTime.Now:HH:mm:ss.fff} transferDataResponse == null");
                        return new DiveCANResponse<TransferDataResponse>
                        {
                            Success = false,
                            ErrorCode = TRANSFER_RESPONSE_PARSE_FAIL,
                            ErrorMessage = "[DiveCANTransport] Error: transferDataResponse Parse fail."
                        };
                    }



                    return new DiveCANResponse<TransferDataResponse>
                    {
                        Success = true,
                        Response = transferDataResponse
                    };

                // Handled the same way as in the other Expect methods: a parsed refusal is Success
                // true with NegativeResponse set.
                case NegativeResponse.SERVICE_CODE:
                    NegativeResponse negativeResponse = NegativeResponse.Parse(diveLinkMessage.Data);
                    if (negativeResponse == null)
                    {
                        return new DiveCANResponse<TransferDataResponse>
                        {
                            Success = false,
                            ErrorCode = NEGATIVE_RESPONSE_PARSE_FAIL,
                            ErrorMessage = "[DiveCANTransport] Error: Negative Response Parse fail."
                        };
                    }

                    UnityEngine.Debug.Log($"{DateTime.Now:HH:mm:ss.fff}  Neg result Success = true");
                    return new DiveCANResponse<TransferDataResponse>
                    {
                        Success = true,
                        NegativeResponse = negativeResponse
                    };
            }

            UnityEngine.Debug.Log($"{DateTime.Now:HH:mm:ss.fff} default:");
            return new DiveCANResponse<TransferDataResponse>
            {
                Success = false,
                ErrorCode = UNKNOWN_SERVICE,
                ErrorMessage = "[DiveCANTransport] Error: Unexpected ServiceMessage."
            };
        }

        /// <summary>
        /// Public so a caller can wait for a read-by-identifier reply to a request it sent some
        /// other way; it reads exactly one frame within timeoutMs.
        /// </summary>
        public static async Task<DiveCANResponse<ReadDataByIdentifierResponse>> ExpectRdbiResponse (IDiveComputerDataLink dataLink, int timeoutMs)
        {
            DataLinkReadResult<byte[]> readResult = await dataLink.readFrameAsync(timeoutMs);

            if (!readResult.Success)
            {
                return new DiveCANResponse<ReadDataByIdentifierResponse>().PropagateErrorFrom(readResult);
            }

            SlipDecodeResponse slipResponse = decodeDiveCanResponse(readResult.Data);

            if (!slipResponse.Success)
            {
                return new DiveCANResponse<ReadDataByIdentifierResponse>().PropagateErrorFrom(slipResponse);
            }

            DiveCANLinkMessage diveLinkMessage = DiveCANLinkMessage.Parse(slipResponse.Data);

            // A link message that fails to parse gives RESPONSE_PARSE_FAIL here rather than an
            // exception at Data[0].
            if (diveLinkMessage == null)
            {
                return new DiveCANResponse<ReadDataByIdentifierResponse>()
                {
                    Success = false,
                    ErrorCode = RESPONSE_PARSE_FAIL,
                    ErrorMessage = "[DiveCANTransport] Error: DiveCAN link message format incorrect.",
                };
            }

            byte serviceCode = diveLinkMessage.Data[0];

            switch (serviceCode)
            {
                case ReadDataByIdentifierResponse.SERVICE_CODE:
                    DiveCANNetwork.UDS.ReadDataByIdentifierResponse rdbiResponse = ReadDataByIdentifierResponse.Parse(diveLinkMessage.Data);
                    if (rdbiResponse == null)
                    {
                        return new DiveCANResponse<ReadDataByIdentifierResponse>
                        {
                            Success = false,
                            ErrorCode = RDBI_RESPONSE_PARSE_FAIL,
                            ErrorMessage = "[DiveCANTransport] Error: Read Data By Identifier Response format incorrect."
                        };
                    }

                    return new DiveCANResponse<ReadDataByIdentifierResponse>
                    {
                        Success = true,
                        Response = rdbiResponse
                    };

                case NegativeResponse.SERVICE_CODE:
                    NegativeResponse negativeResponse = NegativeResponse.Parse(diveLinkMessage.Data);
                    if (negativeResponse == null)
                    {
                        return new DiveCANResponse<ReadDataByIdentifierResponse>
                        {
                            Success = false,
                            ErrorCode = NEGATIVE_RESPONSE_PARSE_FAIL,
                            ErrorMessage = "[DiveCANTransport] Error: NegativeResponseMessage format incorrect."
                        };
                    }

                    return new DiveCANResponse<ReadDataByIdentifierResponse>
                    {
                        Success = true,
                        NegativeResponse = negativeResponse
                    };
            }

            return new DiveCANResponse<ReadDataByIdentifierResponse>
            {
                Success = false,
                ErrorCode = UNKNOWN_SERVICE,
                ErrorMessage = "[DiveCANTransport] Error: Unexpected ServiceMessage."
            };
        }

        /// <summary>
        /// Public counterpart of ExpectRdbiResponse for write-by-identifier replies: one frame,
        /// then dispatch on the first data byte to the write reply or a NegativeResponse.
        /// </summary>
        public static async Task<DiveCANResponse<WriteDataByIdentifierResponse>> ExpectWdbiResponse(IDiveComputerDataLink dataLink, int timeoutMs)
        {
            DataLinkReadResult<byte[]> readResult = await dataLink.readFrameAsync(timeoutMs);
            if (!readResult.Success)
            {
                return new DiveCANResponse<WriteDataByIdentifierResponse>().PropagateErrorFrom(readResult);
            }


            SlipDecodeResponse slipResponse = decodeDiveCanResponse(readResult.Data);
            if (!slipResponse.Success)
            {
                return new DiveCANResponse<WriteDataByIdentifierResponse>().PropagateErrorFrom(slipResponse);
            }

            DiveCANLinkMessage diveLinkMessage = DiveCANLinkMessage.Parse(slipResponse.Data);

            byte serviceCode = diveLinkMessage.Data[0];

            switch (serviceCode)
            {
                case WriteDataByIdentifierResponse.SERVICE_CODE:
                    DiveCANNetwork.UDS.WriteDataByIdentifierResponse wdbiResponse = WriteDataByIdentifierResponse.Parse(diveLinkMessage.Data);
                    if (wdbiResponse == null)
                    {
                        return new DiveCANResponse<WriteDataByIdentifierResponse>
                        {
                            Success = false,
                            ErrorCode = RDBI_RESPONSE_PARSE_FAIL,
                            ErrorMessage = "[DiveCANTransport] Error: Read Data By Identifier Response format incorrect."
                        };
                    }

                    return new DiveCANResponse<WriteDataByIdentifierResponse>
                    {
                        Success = true,
                        Response = wdbiResponse
                    };

                case NegativeResponse.SERVICE_CODE:
                    NegativeResponse negativeResponse = NegativeResponse.Parse(diveLinkMessage.Data);
                    if (negativeResponse == null)
                    {
                        return new DiveCANResponse<WriteDataByIdentifierResponse>
                        {
                            Success = false,
                            ErrorCode = NEGATIVE_RESPONSE_PARSE_FAIL,
                            ErrorMessage = "[DiveCANTransport] Error: NegativeResponseMessage format incorrect."
                        };
                    }

                    return new DiveCANResponse<WriteDataByIdentifierResponse>
                    {
                        Success = true,
                        NegativeResponse = negativeResponse
                    };
            }

            return new DiveCANResponse<WriteDataByIdentifierResponse>
            {
                Success = false,
                ErrorCode = UNKNOWN_SERVICE,
                ErrorMessage = "[DiveCANTransport] Error: Unexpected ServiceMessage."
            };
        }


        /// <summary>
        /// Every outgoing request goes through here, so address rewriting, length patching and SLIP
        /// framing apply to all of them alike.
        /// </summary>
        private static async Task<DataLinkSendResult> sendDCLinkMessage(int sourceAddress, int targetAddress, int messageType, byte[] dataGram, IDiveComputerDataLink dataLink)
        {
            // Messages for the explicit UNINITIALISED address (129) are sent
            // to the UNINITIALISED class address (128) instead.
            if (targetAddress == 129)
            {
                targetAddress = 128;
            }

            // The steps run inside out: build the link message, patch its length bytes in
            // datagramHack, SLIP-encode the result, then send it.
            return await dataLink.SendAsync(SLIPUtil.Encode(datagramHack(new DiveCANLinkMessage(sourceAddress, targetAddress, messageType, dataGram))));
        }

        /// <summary>
        /// Logs the raw frame as hex, or notes a null frame, then SLIP-decodes it; a null result
        /// from SLIPUtil.Decode becomes a failure with SLIP_ERROR.
        /// </summary>
        private static SlipDecodeResponse decodeDiveCanResponse(byte[] data)
        {
            if (data != null)
            {
                UnityEngine.Debug.Log("Received DC: " + string.Join("", data.Select(b => b.ToString("X2"))));
            }
            else
            {
                UnityEngine.Debug.Log("Received DC: Null resonse!");
            }

            byte[] decodedData = SLIPUtil.Decode(data);

            if (decodedData == null)
            {
                return new SlipDecodeResponse
                {
                    ErrorCode = SLIP_ERROR,
                    ErrorMessage = "Slip Decode failed",
                    Success = false,
                };
            }

            return new SlipDecodeResponse
            {
                Success = true,
                Data = decodedData
            };
        }

        /// <summary>
        /// Returns a copy of the message's DataGram with bytes 2 and 3 replaced by Data.Length + 1,
        /// low byte at index 2 and high byte at index 3; the message object itself is not changed
        /// and every other byte is copied as is.
        /// </summary>
        static byte[] datagramHack(DiveCANLinkMessage message)
        {
            byte[] diveCANLinkMessageCopy = new byte[message.DataGram.Length];

            message.DataGram.CopyTo(diveCANLinkMessageCopy, 0);

            // For example, 300 bytes of Data give 301 = 0x012D, so lengthHi is 0x01 and lengthLo
            // is 0x2D.
            var dataLength = message.Data.Length + 0x01;
            var lengthHi = (byte)(dataLength / 0x100);


            diveCANLinkMessageCopy[3] = lengthHi;
            var lengthLo = (byte)(dataLength - (lengthHi * 0x100));
            diveCANLinkMessageCopy[2] = lengthLo;
            return diveCANLinkMessageCopy;
        }

        #endregion
    }
}
