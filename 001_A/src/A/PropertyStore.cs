/*
 * Holds string key/value pairs in Values and persists them through Storage as one byte block.
 * Serialize writes each key followed by its value with StringListWriter, and Deserialize reads
 * them back with ParseList in the same key, value order. Loading is lazy: EnsureLoaded loads once,
 * while Save, Commit and Persist all write the current dictionary. Callers must therefore load
 * before saving, or the stored pairs are overwritten.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace A
{
    internal class PropertyStore
    {

        internal RW Storage;
        internal Dictionary<string, string> Values = new Dictionary<string, string>();

        private bool loaded;

        public PropertyStore(RW storage)
        {
            this.Storage = storage;
        }

        private void LoadOnce()
        {
            if (!this.loaded)
            {
                this.Load();
                this.loaded = true;
            }
        }

        public void Save()
        {
            this.SaveCore();
        }

        internal virtual bool SaveCore()
        {
            byte[] data = this.Serialize();
            // With no pairs, the writer returns null; an empty array is written instead so the
            // stored block is still replaced.
            if (data == null) {
                data = new byte[] { };
            }
            if (data != null)
            {
                this.Storage.DE(data);
            }
            return false;
        }

        internal virtual void Load()
        {
            // Marked loaded before reading, so a failing read is not retried by LoadOnce.
            this.loaded = true;
            byte[] data = this.Storage.RE();
            // Null or empty storage leaves Values as it is; only non-empty data clears and
            // replaces it.
            if (data != null && data.Length != 0)
            {
                this.Deserialize(data);
            }
        }

        internal void Commit()
        {
            this.SaveCore();
        }

        internal void EnsureLoaded()
        {
            this.LoadOnce();
        }

        internal void Persist()
        {
            this.SaveCore();
        }
        
        private byte[] Serialize()
        {
            StringListWriter writer = new StringListWriter();
            foreach (string key in this.Values.Keys)
            {
                writer.Write(key.ToString());
                object value = this.Values[key];
                // A null value is written as a bare separator, which ParseList reads back as a
                // null item.
                if (value == null)
                {
                    writer.Write(null);
                }
                else
                {
                    writer.Write(value.ToString());
                }
            }
            return writer.ToArray();
        }

        private void Deserialize(byte[] data)
        {
            this.Values.Clear();
            if (data != null)
            {
                List<string> items = ParseList(Encoding.UTF8.GetString(data, 0, data.Length));
                // Items alternate key then value, so index i is a key and i + 1 is its value.
                for (int i = 0; i < items.Count; i += 2)
                {
                    this.Values[items[i]] = items[i + 1];
                }
            }
        }

        internal static List<string> ParseList(string text)
        {
            List<string> items = new List<string>();
            if (text != null)
            {
                if (text.Length != 0)
                {
                    int position = 0, start = position;
                    // Splits on SeparatorChar '`' and skips any separator preceded by EscapeChar
                    // '~'. Start stays put across skipped ones, so in a~`b` the item spans a~`b
                    // before Utilities.Unescape.
                    while (position < text.Length)
                    {
                        int index = text.IndexOf('`', position);
                        // Text after the last separator is unescaped but not marker-mapped;
                        // StringListWriter ends every item with a separator, so its output leaves
                        // no tail.
                        if (index == -1)
                        {
                            string tail;
                            tail = text.Substring(position, text.Length - position);
                            tail = Utilities.Unescape(tail);
                            items.Add(tail);
                            break;
                        }
                        else if (index > 0 && text[index - 1] == '~')
                        {
                            position = index + 1;
                        }
                        else
                        {
                            // Two separators in a row, or one at the start, give a null item,
                            // matching the bare separator StringListWriter writes for null.
                            if (index == start)
                            {
                                items.Add(null);
                            }
                            else
                            {
                                string item;
                                item = text.Substring(start, index - start);
                                item = Utilities.Unescape(item);
                                // Reverses the writer's markers: GX.J(6356) alone means the empty
                                // string, and GX.J(6359) maps back to the one-character value
                                // GX.J(6356).
                                if (item == GX.J(6356))
                                {
                                    item = string.Empty;
                                }
                                else if (item == GX.J(6359))
                                {
                                    item = GX.J(6356);
                                }
                                items.Add(item);
                            }
                            position = index + 1;
                            start = position;
                        }
                    }
                }
            }
            return items;
        }
    }
}
