/*
 * Builds canned single-reply mock responses for named dive computer commands. Each factory method
 * pairs a MockDCCommand, whose ReturnType records the closed DiveComputerResponse<T> type, with a
 * Responses list holding exactly one reply, and sets the mode to STATIC. GetResponses upcasts that
 * typed list to IResponseDTO so a caller can handle the replies without knowing T.
 */
using Assets.Scripts.DeviceCommunication.DataLink.Mock;
using Assets.Scripts.DeviceCommunication.Helpers;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.DeviceCommunication.Application.Mock {
    /// <summary>
    /// Integer codes for how a mock replays its Responses. ResponseType is a plain int, so any
    /// value is accepted, and only STATIC is set below.
    /// </summary>
    public class MockCommandResponseType
    {
        public const int STATIC = 0;
        public const int ITERATIVE = 1;
        public const int LOOP = 2;
        public const int RANDOM = 3;

    }
    public class MockCommandResponse<T> : MockCommandResponse where T : IResponseDTO
    {
        public MockDCCommand Command { get; set; }

        public List<T> Responses;

        public int ResponseType { get; set; }
        /// <summary>
        /// Copies Responses into a new list of the interface type, keeping the order. Responses
        /// must be non-null, or the Select call throws.
        /// </summary>
        public List<IResponseDTO> GetResponses()
        {
            return Responses.Select(dto => (IResponseDTO)dto).ToList();
        }

    }

    public class MockCommandResponseFactory
    {
        public static MockCommandResponse<DiveComputerResponse<T>> ConstructDCResponse<T>(string commandName, T data)
        {
             
                return new MockCommandResponse<DiveComputerResponse<T>>()
                {
                    Command = new MockDCCommand()
                    {
                        Name = commandName,
                        ReturnType = typeof(DiveComputerResponse<T>)
                    },
                    ResponseType = MockCommandResponseType.STATIC,
                    Responses = new List<DiveComputerResponse<T>>()
                    {
                        new DiveComputerResponse<T>() { Data = data, Success = true }
                }
            };
        }

        /// <summary>
        /// The failure counterpart: Success is false and Data is left at the default for T, so only
        /// ErrorCode and ErrorMessage carry information.
        /// </summary>
        public static MockCommandResponse<DiveComputerResponse<T>> ConstructDCResponseWithError<T>(string commandName, int errorCode, string errorMessage)
        {

            return new MockCommandResponse<DiveComputerResponse<T>>()
            {
                Command = new MockDCCommand()
                {
                    Name = commandName,
                    ReturnType = typeof(DiveComputerResponse<T>),
                },
                ResponseType = MockCommandResponseType.STATIC,
                Responses = new List<DiveComputerResponse<T>>()
                    {
                        new DiveComputerResponse<T>() {  Success = false, ErrorCode = errorCode, ErrorMessage = errorMessage }
                }
            };
        }
    }


    
}
