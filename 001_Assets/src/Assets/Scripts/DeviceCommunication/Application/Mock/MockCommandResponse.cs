/*
 * Pairs a mock dive computer command with a response type and the list of response objects it
 * produces.
 */
using System.Collections.Generic;

using Assets.Scripts.DeviceCommunication.Helpers;

namespace Assets.Scripts.DeviceCommunication.Application.Mock
{
    public interface MockCommandResponse
    {
        MockDCCommand Command { get; set; }
        
        int ResponseType { get; set; }
        
        List<IResponseDTO> GetResponses();
    }
}
