/*
 * Sends and reads newline-delimited text messages over a TCP connection to the game server,
 * echoing traffic to the console. Call OpenConnection first. If it fails, the streams stay null,
 * so Write only logs an exception and Read returns null.
 */
using System;
using System.Linq;
using System.Net.Sockets;
using System.IO;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;

namespace ElementalGame
{
    public class Client
    {
        public void OpenConnection(String hostname, int port)
        {
            try
            {
                // A connect failure is only reported to the console, so callers cannot tell from
                // the return value whether the connection opened.
                myclient = new TcpClient(hostname, port);
            }
            catch
            {
                Console.WriteLine("Failed to connect to server at " + hostname + ":" + port);
                return;
            }

            networkStream = myclient.GetStream();
            streamReader = new StreamReader(networkStream);
            // The reader and writer share one network stream, so requests and replies travel over
            // the same socket.
            streamWriter = new StreamWriter(networkStream);
        }

        public void Write(String message)
        {
            try
            {
                Console.WriteLine("Client Send:");
                // Each message is sent as one line, so a message containing a line break arrives
                // as several reads. Flush pushes it out at once rather than leaving it buffered.
                streamWriter.WriteLine(message);
                streamWriter.Flush();
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception sending to Server:" + ex.ToString());
            }
        }

        public String Read()
        {
            try
            {
                // Blocks until a full line arrives. It returns null at end of stream as well as
                // after an exception.
                String data = streamReader.ReadLine();
                Console.WriteLine("Client Read:");
                Console.WriteLine(data);
                return data;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception reading from Server:" + ex.ToString());
                return null;
            }
        }

        public void CloseConnection()
        {
        }

        TcpClient myclient;
        NetworkStream networkStream;
        StreamReader streamReader;
        StreamWriter streamWriter;
    }
}
