/*
 * Holds one device's description in seven public fields and gives it value equality. Two instances
 * are equal when every field matches, and the hash is built from the same fields, so equal
 * instances hash alike.
 */
namespace GraphMail
{
    internal sealed class DeviceInfo
    {
        public int Index;
        public string Kind;
        public string Location;
        public bool IsAutomatic;
        public string Name;
        public string Model;
        public string SerialNumber;

        public DeviceInfo(int index, string kind, string location, bool isAutomatic, string name, string model, string serialNumber)
        {
            Index = index;
            Kind = kind;
            Location = location;
            IsAutomatic = isAutomatic;
            Name = name;
            Model = model;
            SerialNumber = serialNumber;
        }

        public override string ToString()
        {
            // Kind and IsAutomatic are left out of the text: index 2, name "Cam", model "X1",
            // serial "9" and location "USB" give "2: Cam(X1, s/n: 9, USB)".
            return Index.ToString() + ": " + Name + "(" + Model + ", s/n: " + SerialNumber + ", " + Location + ")";
        }

        public override bool Equals(object obj)
        {
            DeviceInfo other = obj as DeviceInfo;
            if (other == null) return false;
            else return Index == other.Index && Kind == other.Kind && Location == other.Location && IsAutomatic == other.IsAutomatic && Name == other.Name && Model == other.Model && SerialNumber == other.SerialNumber;
        }

        public override int GetHashCode()
        {
            // The field hashes are XORed together, and HashOf counts null strings as 0, which
            // keeps the hash consistent with Equals when both fields are null.
            return Index.GetHashCode() ^ HashOf(Kind) ^ HashOf(Location) ^ IsAutomatic.GetHashCode() ^ HashOf(Name) ^ HashOf(Model) ^ HashOf(SerialNumber);
        }

        private static int HashOf(string value)
        {
            return value == null ? 0 : value.GetHashCode();
        }
    }
}
