/*
 * Describes one mock dive computer command by its name, expected response type and argument list;
 * args stays null unless it is set.
 */
using Assets.Scripts.DeviceCommunication.DataLink.Mock;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.DeviceCommunication.Application.Mock {
    public class MockDCCommand
    {
        public string Name;
        public Type ReturnType;
        public List<object> args;
    }
}
