using System;
using System.Collections.Generic;
using System.Globalization;

// Written from its callers (the Wiegand fields of 040's credential criteria and 039's card format editor): the bits a
// field takes on the card, written as 1-based bit numbers and ranges, most significant first ("2-9", "10-25",
// "1,3-5").
namespace Lantedor.Sentinel.Credentials
{
    public class ExtractionMask
    {
        private readonly List<int> m_positions = new List<int>();

        /// <summary>The 0-based bit positions, most significant bit of the field first.</summary>
        public IList<int> Positions { get { return m_positions; } }

        /// <summary>The number of bits the field takes.</summary>
        public int Length { get { return m_positions.Count; } }

        public void Parse(string mask)
        {
            m_positions.Clear();
            if (string.IsNullOrWhiteSpace(mask))
                return;
            foreach (var part in mask.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var bounds = part.Split('-');
                int first = int.Parse(bounds[0].Trim(), CultureInfo.InvariantCulture);
                int last = bounds.Length > 1 ? int.Parse(bounds[1].Trim(), CultureInfo.InvariantCulture) : first;
                if (first < 1 || last < first || bounds.Length > 2)
                    throw new FormatException("Invalid mask: " + mask);
                for (int bit = first; bit <= last; bit++)
                    m_positions.Add(bit - 1);
            }
        }
    }
}
