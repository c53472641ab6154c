// Stand-in for the SharePoint content database on SQL Server: a small TDS 7.4 listener on the address of the
// connection string ASPNET_WSS_Content, in the SharePoint stand-in's process. It takes PRELOGIN (no
// encryption) and LOGIN7 without checking the credentials, and answers the stored procedure calls (RPC)
// that SiteProjects makes from the in-memory farm: proc_GetSiteAdmin(@UserName, @URL, @Status OUTPUT).
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Microsoft.SharePoint.Data
{
    internal static class TdsListener
    {
        const byte PreLogin = 0x12, Login7 = 0x10, Rpc = 0x03, Reply = 0x04;

        internal static void Start()
        {
            ConnectionStringSettings setting = ConfigurationManager.ConnectionStrings["ASPNET_WSS_Content"];
            if (setting == null) return;
            string[] server = new SqlConnectionStringBuilder(setting.ConnectionString).DataSource.Split(',');
            TcpListener listener = new TcpListener(IPAddress.Parse(server[0]), server.Length > 1 ? int.Parse(server[1]) : 1433);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        static void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                try
                {
                    byte type;
                    byte[] message;
                    while ((message = ReadMessage(stream, out type)) != null)
                    {
                        // Any other message type, such as a SQL batch, gets no reply, so a client
                        // sending one waits, where SQL Server answers every request.
                        if (type == PreLogin) Send(stream, PreLoginResponse());
                        else if (type == Login7) Send(stream, LoginResponse());
                        else if (type == Rpc) Send(stream, RpcResponse(message));
                    }
                }
                catch (Exception) { }
            }
        }

        /// <summary>Reads the packets of one message up to the one marked end of message.</summary>
        static byte[] ReadMessage(Stream stream, out byte type)
        {
            MemoryStream message = new MemoryStream();
            type = 0;
            while (true)
            {
                byte[] header = ReadExactly(stream, 8);
                if (header == null) return null;
                type = header[0];
                int length = (header[2] << 8) | header[3];
                byte[] body = ReadExactly(stream, length - 8);
                message.Write(body, 0, body.Length);
                if ((header[1] & 0x01) != 0) return message.ToArray();
            }
        }

        static byte[] ReadExactly(Stream stream, int count)
        {
            byte[] buffer = new byte[count];
            for (int read = 0; read < count; )
            {
                int n = stream.Read(buffer, read, count - read);
                if (n == 0) return null;
                read += n;
            }
            return buffer;
        }

        /// <summary>
        /// Each reply goes out as a single packet marked end of message, where SQL Server splits
        /// replies at the negotiated packet size.
        /// </summary>
        static void Send(Stream stream, byte[] body)
        {
            byte[] packet = new byte[body.Length + 8];
            packet[0] = Reply;
            packet[1] = 0x01;
            packet[2] = (byte)(packet.Length >> 8);
            packet[3] = (byte)packet.Length;
            packet[6] = 1;
            body.CopyTo(packet, 8);
            stream.Write(packet, 0, packet.Length);
        }

        /// <summary>Options VERSION, ENCRYPTION (not supported), INSTOPT and MARS (off).</summary>
        static byte[] PreLoginResponse()
        {
            return new byte[]
            {
                0x00, 0, 21, 0, 6,  0x01, 0, 27, 0, 1,  0x02, 0, 28, 0, 1,  0x04, 0, 29, 0, 1,  0xFF,
                0x0F, 0x00, 0x07, 0xD0, 0, 0,  0x02,  0x00,  0x00,
            };
        }

        static byte[] LoginResponse()
        {
            TdsWriter w = new TdsWriter();
            w.EnvChange(1, w.BVarChar("WSS_Content"), w.BVarChar("master"));
            w.EnvChange(7, new byte[] { 5, 0x09, 0x04, 0xD0, 0x00, 0x34 }, new byte[] { 0 });
            byte[] name = w.BVarChar("SiteProjects content database");
            w.Byte(0xAD).UShort(1 + 4 + name.Length + 4).Byte(1).Bytes(0x74, 0x00, 0x00, 0x04).Bytes(name).Bytes(15, 0, 0, 0);
            w.Done(0xFD, 0);
            return w.ToArray();
        }

        static byte[] RpcResponse(byte[] message)
        {
            TdsReader r = new TdsReader(message);
            r.Skip((int)r.UInt() - 4);
            int nameLength = r.UShort();
            string procedure = nameLength == 0xFFFF ? "#" + r.UShort() : r.String(nameLength);
            r.UShort();
            Dictionary<string, object> parameters = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            while (!r.End)
            {
                string name = r.String(r.Byte());
                r.Byte();
                parameters[name] = r.TypedValue();
            }

            TdsWriter w = new TdsWriter();
            if (!procedure.Equals("proc_GetSiteAdmin", StringComparison.OrdinalIgnoreCase))
            {
                w.Error(2812, "Could not find stored procedure '" + procedure + "'.");
                w.Done(0xFE, 0x02);
                return w.ToArray();
            }
            string login = (string)parameters["@UserName"], url = (string)parameters["@URL"];
            bool admin = SPFarm.WebApplication.Sites.IsSiteAdministrator(login, url);
            w.Byte(0x79).Int(0);
            w.Byte(0xAC).UShort(2).Bytes(w.BVarChar("@Status")).Byte(0x01).Int(0).UShort(0x01).Bytes(0x26, 4, 4).Int(admin ? 1 : 0);
            w.Done(0xFE, 0);
            return w.ToArray();
        }

        class TdsReader
        {
            readonly byte[] data;
            int position;

            internal TdsReader(byte[] data) { this.data = data; }

            internal bool End { get { return position >= data.Length; } }
            internal void Skip(int count) { position += count; }
            internal byte Byte() { return data[position++]; }
            internal int UShort() { position += 2; return data[position - 2] | (data[position - 1] << 8); }
            internal uint UInt() { position += 4; return BitConverter.ToUInt32(data, position - 4); }

            internal string String(int chars)
            {
                position += chars * 2;
                return Encoding.Unicode.GetString(data, position - chars * 2, chars * 2);
            }

            /// <summary>A parameter's TYPE_INFO and value: INTN, or a character type with its collation.</summary>
            internal object TypedValue()
            {
                byte type = Byte();
                if (type == 0x26)
                {
                    Byte();
                    int length = Byte();
                    if (length == 0) return null;
                    position += length;
                    return length == 8 ? BitConverter.ToInt64(data, position - 8) : (long)BitConverter.ToInt32(data, position - 4);
                }
                if (type == 0xE7 || type == 0xEF || type == 0xA7 || type == 0xAF)
                {
                    UShort();
                    Skip(5);
                    int length = UShort();
                    if (length == 0xFFFF) return null;
                    position += length;
                    return type >= 0xE7 ? Encoding.Unicode.GetString(data, position - length, length) : Encoding.ASCII.GetString(data, position - length, length);
                }
                // Any other parameter type throws, and Serve then drops the connection without an
                // error token, whereas SQL Server accepts every TDS type.
                throw new NotSupportedException("TDS type 0x" + type.ToString("X2") + " is not answered by this stand-in.");
            }
        }

        class TdsWriter
        {
            readonly MemoryStream stream = new MemoryStream();

            internal TdsWriter Byte(byte value) { stream.WriteByte(value); return this; }
            internal TdsWriter Bytes(params byte[] values) { stream.Write(values, 0, values.Length); return this; }
            internal TdsWriter UShort(int value) { return Bytes((byte)value, (byte)(value >> 8)); }
            internal TdsWriter Int(int value) { return Bytes(BitConverter.GetBytes(value)); }
            internal byte[] ToArray() { return stream.ToArray(); }

            internal byte[] BVarChar(string text)
            {
                return new[] { (byte)text.Length }.Concat(Encoding.Unicode.GetBytes(text)).ToArray();
            }

            internal void EnvChange(byte type, byte[] newValue, byte[] oldValue)
            {
                Byte(0xE3).UShort(1 + newValue.Length + oldValue.Length).Byte(type).Bytes(newValue).Bytes(oldValue);
            }

            internal void Error(int number, string text)
            {
                byte[] message = Encoding.Unicode.GetBytes(text);
                byte[] server = BVarChar("localhost");
                Byte(0xAA).UShort(4 + 1 + 1 + 2 + message.Length + server.Length + 1 + 4);
                Int(number).Byte(1).Byte(16).UShort(text.Length).Bytes(message).Bytes(server).Byte(0).Int(1);
            }

            /// <summary>DONE or DONEPROC with its status and a row count of 0.</summary>
            internal void Done(byte token, int status)
            {
                Byte(token).UShort(status).UShort(0).Bytes(new byte[8]);
            }
        }
    }
}
