/*
 * Plain data holder of seven unsigned fields: set type and number, item number, three offsets,
 * file status.
 */
namespace MelroTix
{
    internal class InvisibleCompareListInfo
    {
        public uint nSetType;

        public uint nSetNumber;

        public uint nItemNumber;

        public uint nEntryOffset;

        public uint nParentOffset;

        public uint nItemOffset;

        public uint nFileStatus;
    }
}
