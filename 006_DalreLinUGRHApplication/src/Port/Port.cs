using System.Collections.Generic;
using System.IO.Ports;

namespace Port
{
    /// <summary>
    /// Liaison avec un appareil
    /// </summary>
    public interface IPort
    {
        void Open();
        void Close();
        void Write(string Donnee);
    }

    /// <summary>
    /// Liaison série RS-232 (System.IO.Ports)
    /// </summary>
    public class RS232 : IPort
    {
        public readonly PortSerie SerialPort;

        public RS232(OptionPort Option)
        {
            SerialPort = new PortSerie(Option.PortName, Option.BaudRate, Option.Parity, Option.DataBits, Option.StopBits);
        }

        public void Open()
        {
            SerialPort.Open();
        }

        public void Close()
        {
            SerialPort.Close();
        }

        public void Write(string Donnee)
        {
            SerialPort.Write(Donnee);
        }
    }

    /// <summary>
    /// Port série dont le seuil de l'événement DataReceived reste ici : la lecture ne s'en sert pas et Mono ne l'implémente pas
    /// </summary>
    public class PortSerie : SerialPort
    {
        public PortSerie(string PortName, int BaudRate, Parity Parity, int DataBits, StopBits StopBits)
            : base(PortName, BaudRate, Parity, DataBits, StopBits)
        {
        }

        public new int ReceivedBytesThreshold { get; set; } = 1;
    }

    /// <summary>
    /// Réglages de la liaison, enregistrés en XML
    /// </summary>
    public class SerialiseurOption
    {
        public static SerialiseurOption Default
        {
            get { return new SerialiseurOption(); }
        }

        public OptionPort OptionPort = new OptionPort();
    }

    /// <summary>
    /// Réglages du port série
    /// </summary>
    public class OptionPort
    {
        public string PortName = "COM1";
        public int BaudRate = 9600;
        public Parity Parity = Parity.None;
        public int DataBits = 8;
        public StopBits StopBits = StopBits.One;

        public IPort CreatePort()
        {
            return new RS232(this);
        }
    }

    public static class ExtensionsPort
    {
        /// <summary>
        /// Octets reçus jusqu'au terminateur exclu ; TimeoutException passé le ReadTimeout
        /// </summary>
        public static List<byte> ReadTo(this SerialPort Port, int Terminateur)
        {
            var Buffer = new List<byte>();
            int Octet;
            while ((Octet = Port.ReadByte()) != Terminateur && Octet >= 0)
            {
                Buffer.Add((byte)Octet);
            }
            return Buffer;
        }
    }
}
