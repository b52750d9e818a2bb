// Runs the stand-in server until Enter is pressed.
using System;

namespace Telbeno.Lmo.Stubs
{
    public static class Program
    {
        public static void Main()
        {
            using (var server = new StandInServer())
            {
                server.Start();
                Console.WriteLine("Stand-in server on http://127.0.0.1:{0}/ and https://127.0.0.1:{1}/; Enter stops it.", StandInServer.HttpPort, StandInServer.HttpsPort);
                Console.ReadLine();
            }
        }
    }
}
