// The phone stand-in's console: launches the app from its Android head and reads commands, one a
// line, printing the screen after each, until "quit" or the end of input.
using System;
using Android.App;

namespace Dalmedor.Device
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var playServices = Array.IndexOf(args, "--no-play-services") < 0;
            using (var phone = new Phone(typeof(Dalmedor.Droid.MainActivity).Assembly, playServices))
            {
                phone.Launch();
                Console.WriteLine(phone.Screen());
                string line;
                while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
                {
                    if (line.Trim().Length == 0)
                    {
                        continue;
                    }

                    Console.WriteLine("> " + line.Trim());
                    try
                    {
                        Console.WriteLine(phone.Execute(line));
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("! " + (ex.InnerException ?? ex).Message);
                    }
                }
            }

            return 0;
        }
    }
}
