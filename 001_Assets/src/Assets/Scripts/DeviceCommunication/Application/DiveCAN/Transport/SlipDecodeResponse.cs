/*
 * Plain mutable holder implementing IResponseDTO, carrying a success flag, an error code and
 * message, and a byte payload.
 */
using System;
using Assets.Scripts.DeviceCommunication.Helpers;

namespace Assets.Scripts.DeviceCommunication.Application.DiveCAN.Transport
{
    public class SlipDecodeResponse: IResponseDTO
    {
        public bool Success { get; set; }
        public int ErrorCode { get; set; }
        public String ErrorMessage { get; set; }
        /// <summary>
        /// Defaults to null until a caller assigns it.
        /// </summary>
        public byte[] Data { get; set; }
    }

}
