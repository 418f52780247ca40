/*
 * Keeps a bounded history of key records: adding beyond Size drops the oldest record, Last reads
 * or overwrites the newest, and enumeration runs from newest to oldest.
 */
using System.Collections;
using System.Collections.Generic;

namespace BrariVo.Common.RecordingV2
{
    public class KeyRecords : IEnumerable<IKeyRecord>
    {
        public KeyRecords(int Size)
        {
            this.Size = Size;
        }
        public int Size { get; }
        private readonly List<IKeyRecord> _records = new List<IKeyRecord>();
        public void Add(IKeyRecord KeyRecord)
        {
            // Only the record at index 0 is removed, so with Size 3 and three records held, a
            // fourth Add drops the first one and the list stays at three.
            if (_records.Count == Size) _records.RemoveAt(0);

            _records.Add(KeyRecord);
        }

        public IKeyRecord Last
        {
            get => _records.Count == 0 ? null : _records[_records.Count - 1];
            // On an empty history the setter appends the record, so it then counts toward Size.
            set
            {
                if (_records.Count == 0)
                {
                    _records.Add(value);
                }
                else
                {
                    _records[_records.Count - 1] = value;
                }
            }
        }

        public IEnumerator<IKeyRecord> GetEnumerator()
        {
            // Walks from the end of the list, so the most recently added record is yielded first.
            var i = _records.Count - 1;
            while (i >= 0)
            {
                yield return _records[i];
                i--;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

    }
}
