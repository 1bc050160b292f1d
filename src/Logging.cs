/*
 * Collects NaN and null counts and event strings in static fields during a run. saveLog writes
 * them with the start and end times to log.txt. Call setStart before saveLog, or the elapsed time
 * is measured from the default DateTime.
 */
using System;
using System.IO;
using System.Collections;

namespace ElementalGame
{
     public class Logging
    {
        private static ArrayList Events = new ArrayList();
        private static int NaN = 0;
        private static int Nulls = 0;
        private static DateTime start;

        public static void addNan()
        {
            NaN++;
        }

        public static void addNull()
        {
            Nulls++;
        }

        public static void setStart(DateTime val)
        {
            start = val;
        }
        
        public static void addEventString(string data)
        {
            // A "\r" is appended to each event, and WriteLine later adds its own line ending as
            // well.
            Events.Add(data + "\r");
        }

        public static void genReport(DateTime val2)
        {
            for (int i = 0; i < Events.Count; i++)
            {
            }
        }

        public static void saveLog(DateTime val2)
        {
            // FileMode.Create overwrites log.txt in the working directory on every save.
            FileStream fs = File.Open("log.txt", FileMode.Create);
            StreamWriter sw = new StreamWriter(fs);

            sw.WriteLine("Run Report");
            sw.WriteLine("Run Started: " + start.ToString() );
            sw.WriteLine("Run Ended: " + val2.ToString() );
            TimeSpan elapsed = val2 - start;
            // Whole minutes plus the leftover seconds, without zero padding: 65 seconds prints as
            // "1:5".
            sw.WriteLine("Elapsed time: " + (int)elapsed.TotalMinutes + ":" + elapsed.Seconds);
            sw.WriteLine("Total NaNs: " + NaN);
            sw.WriteLine("Total Nulls: " + Nulls);
            sw.WriteLine("Events: \r");
            
            for (int i = 0; i < Events.Count; i++)
            {
                sw.WriteLine((string) Events[i]);
            }

            sw.Flush();
            sw.Close();
        }
    }
}
