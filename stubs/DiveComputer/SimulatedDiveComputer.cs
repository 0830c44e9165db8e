// PLACEHOLDER for the simulated dive computer being written on another branch: same API, no answers.
namespace DiveComputer
{
    public class SimulatedDiveComputer
    {
        public SimulatedDiveComputer()
        {
        }

        public byte[] Receive(byte[] data)
        {
            return new byte[0];
        }
    }
}
