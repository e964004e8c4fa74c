/*
 * Plain data types for device identity and address bounds. AddressRange holds inclusive uint
 * bounds and tests containment and overlap. Range<T> does the same for any comparable type and
 * validates both ranges before comparing one range with another.
 */
using System;

namespace Types
{
    public struct FirmwareInfo
    {
        public string SoftwareNumber { get; set; }
        public string CpuName { get; set; }
    }

    public struct DeviceRegisterData
    {
        public uint VendorID { get; set; }
        public uint ProductCode { get; set; }
        public uint RevisionNr { get; set; }
        public uint SerialNr { get; set; }
        public uint FamilyCode { get; set; }
        public uint FirstProgDate { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public string HwVersion { get; set; }
        public string Partnumber { get; set; }
    }
    
    class AddressRange
    {
        public AddressRange(uint lower, uint upper)
        {
            this.Lower = lower;
            this.Upper = upper;
        }

        /// <summary>
        /// Upper is the last address covered, so lower 0x1000 with size 16 gives Upper 0x100F.
        /// </summary>
        public AddressRange(uint lower, int size)
        {
            this.Lower = lower;

            this.Upper = lower + ((uint)size) - 1;
        }

        public uint Lower { get; set; }
        public uint Upper { get; set; }

        /// <summary>
        /// The comparison is strict, so a single-address range (Lower == Upper) counts as invalid.
        /// </summary>
        public bool IsValid()
        {
            return (Upper > Lower);
        }

        /// <summary>
        /// Both bounds are inclusive.
        /// </summary>
        public bool ContainsAddress(uint address)
        {
            if ((address < Lower) || (address > Upper))
                return false;

            return true;
        }

        /// <summary>
        /// Both bounds are inclusive, so ranges that share only an endpoint intersect.
        /// </summary>
        public bool IntersectsRange(AddressRange other)
        {
            return (Lower <= other.Upper && Upper >= other.Lower);
        }

        /// <summary>
        /// True when other lies within this range, endpoints inclusive; neither range is checked
        /// for validity.
        /// </summary>
        public bool ContainsRange(AddressRange other)
        {
            return other.Lower >= Lower && !(other.Upper > Upper);
        }
    }

    public class Range<T> where T : IComparable<T>
    {
        public T Minimum { get; set; }
        public T Maximum { get; set; }

        public override string ToString()
        {
            return string.Format("[{0} - {1}]", Minimum, Maximum);
        }

        /// <summary>
        /// Unlike AddressRange.IsValid, equal bounds count as valid here.
        /// </summary>
        public bool IsValid()
        {
            return this.Minimum.CompareTo(this.Maximum) <= 0;
        }

        public bool ContainsValue(T value)
        {
            return (this.Minimum.CompareTo(value) <= 0) && (value.CompareTo(this.Maximum) <= 0);
        }

        /// <summary>
        /// Both ranges must be valid, and then both ends of this range must fall inside range,
        /// inclusive.
        /// </summary>
        public bool IsInsideRange(Range<T> range)
        {
            return this.IsValid() && range.IsValid() && range.ContainsValue(this.Minimum) && range.ContainsValue(this.Maximum);
        }

        public bool ContainsRange(Range<T> range)
        {
            return this.IsValid() && range.IsValid() && this.ContainsValue(range.Minimum) && this.ContainsValue(range.Maximum);
        }
    }
}
