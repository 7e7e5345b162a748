/*
 * Collects address parts in call order through chainable methods that all go through Add, which
 * trims each part and may drop empty ones; ToString then joins whatever was kept.
 */
using System.Collections.Generic;

namespace Jalsano.Framework
{
    /// <summary>
    /// Joins the lines of an address into one text, lines separated by commas.
    /// </summary>
    public class AddressLineBuilder
    {
        private readonly bool skipEmptyLines;
        private readonly List<string> lines = new List<string>();

        public AddressLineBuilder(bool skipEmptyLines)
        {
            this.skipEmptyLines = skipEmptyLines;
        }

        public AddressLineBuilder Address1(string line) { return Add(line); }

        public AddressLineBuilder Address2(string line) { return Add(line); }

        public AddressLineBuilder Address3(string line) { return Add(line); }

        public AddressLineBuilder Address4(string line) { return Add(line); }

        public AddressLineBuilder City(string line) { return Add(line); }

        private AddressLineBuilder Add(string line)
        {
            // Null counts as empty. For example, Address1(" 1 Road ").Address2(null).City("Town")
            // gives "1 Road, Town" when skipping and "1 Road, , Town" when not.
            line = (line ?? string.Empty).Trim();
            if (line.Length > 0 || !skipEmptyLines)
            {
                lines.Add(line);
            }
            return this;
        }

        public override string ToString()
        {
            return string.Join(", ", lines);
        }
    }
}
