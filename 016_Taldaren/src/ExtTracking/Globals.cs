/*
 * Keeps the application-wide state for each protected volume and its backup behind one lazily
 * created Globals instance. Creating that instance also sets the shared static extract. Each drv
 * constructor then asks extract for its volume names and for a size and file count per extension,
 * so GetInstance must run before any drv is built. Every drvXxx property reads and writes through
 * Drv[drv_index], so choosing a volume means setting drv_index, after which the same properties
 * serve that volume. GetSizeDisplay turns a size into a short string with a unit.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;

namespace ExtTracking
{
    public class Globals
    {
        #region Variables

        /// <summary>
        /// Shared by every drv and by every Globals object. It is assigned only in the Globals
        /// constructor and stays null until the first instance exists, so a drv built before then
        /// fails on its first query.
        /// </summary>
        public static BBScanless.ExtractAccess extract;
        private static Globals instance = null;   // Instance of singleton class

        /// <summary>
        /// Unit thresholds used by GetSizeDisplay. That method prints any value below mega unscaled
        /// as KB, so the input is counted in kilobytes. tera is 1024^3, giga 1024^2 and mega 1024:
        /// an input of 1024 reads as 1.0 MB and 1048576 as 1.0 GB.
        /// </summary>
        public long tera = 1024L * 1024L * 1024L;
        public long giga = 1024L * 1024L;
        public long mega = 1024L;

        #endregion

        #region Extension Types

        /// <summary>
        /// Names the five categories that drv tallies separately, in the same order as the field
        /// groups and the five *_EXT arrays.
        /// </summary>
        public enum EXT_TYPE
        {
            PIC,
            VID,
            MUS,
            OFF,
            OTH
        }
        /// <summary>
        /// How many leading entries of the matching *_EXT array each drv tracks. The drv
        /// constructor copies only indexes 0 to count-1, so with VID_CNT 12 only the first 12 video
        /// extensions, 3g2 through flc, are queried and counted. Each value must not exceed its
        /// array's length, or the constructor reads past the end.
        /// </summary>
        public enum EXT_COUNT
        {
            PIC_CNT = 45,
            VID_CNT = 12,
            MUS_CNT = 11,
            OFF_CNT = 15,
            OTH_CNT = 10
        }
        
        // Picture extension types
        static public String[] PIC_EXT = { "PSD", "GIF", "BMP", "PNG",
                                           "TIF", "TIFF","JPG", "JPEG",
                                           "ICO", "PIX", "MDF", "RAW",
                                           "3fr", "arw", "srf", "sr2",
                                           "bay", "crw", "cr2", "cap",
                                           "iiq", "eip", "dcs", "dcr",
                                           "drf", "k25", "kdc", "dng",
                                           "erf", "fff", "mef", "mos",
                                           "mrw", "nef", "nrw", "orf",
                                           "ptx", "pef", "pxn", "r3d",
                                           "raf", "rw2", "rw1", "rwz", "x3f"};

        // Videos extension types
        static public String[] VID_EXT = { "3g2",  "3gp",  "3gp2", "3gpp", "amc",  "asf", 
                                                   "asx",  "avi",  "cin",  "dv",   "dvr-ms", 
                                           "flc",  "ivf",  "m15",  "m1v",  "m1v",  "m2p",
                                           "m2p",  "m2v",  "m2v",  "m4e",  "m4v",  "m4v",
                                           "m75",  "mkv",  "moov", "mov",  "mp4",  "mpe",
                                           "mpeg", "mpg",  "mpm",  "mpv",  "mswmm", "nsv",
                                           "ogm",  "omf",  "qt",   "qtl",  "qts",  "rm", 
                                           "rmvb", "rp",   "rt",   "rts",  "rtsp", "rv", 
                                           "sdv",  "smi",  "smil", "sml",  "ssm",  "swf", 
                                           "vdo",  "vfw",  "vob",  "wm",   "wmd",  "wmv", 
                                           "wmx",  "wvx",  "xmz" };

        // Music extension types
        static public String[] MUS_EXT = { "669",  "aa",   "aac",  "ac3",  "aif",  "aifc", "aiff",
                                           "amf",  "amr",  "ape",  "apl",  "au",   "bwf",  "cda",
                                           "cdda", "dcm",  "far",  "flac", "ipa",  "it",   "itl",
                                           "itz",  "kar",  "m3u",  "m3url","m4a",  "m4b",
                                           "m4p",  "m4r",  "mdz",  "mid",  "midi", "miz",  "mka",
                                           "mp1",  "mp2",  "mp2v", "mp3",  "mp4",  "mpga", "mpv2",
                                           "mtm",  "nsa",  "nst",  "ogg",  "okt",  "pls",  "qcp",
                                           "ra",   "ram",  "rmi",  "s3m",  "s3z",  "sd2",  "shn",
                                           "snd",  "stm",  "stz",  "ult",  "ulw",  "voc",  "wav", 
                                           "wma",  "wpl",  "xm",   "xpl" };

        // Office extension types
        static public String[] OFF_EXT = { "123",  "accdb", "accde", "accdr", "accdt", "bk0", "bk1",
                                           "bk2",  "bk3",   "bk4",   "bk5",   "bk6",   "bk7", "bk8",
                                           "csv",  "dif",   "doc",   "docm",  "docx",  "dot", "dotm", 
                                           "dotx", "key",   "lit",   "lwp",   "mht",   "mpp", "mppx", 
                                           "numbers","odp", "ods",   "odt",   "otp",   "ots", "ott", 
                                           "pages","pdb",   "pdf",   "pot",   "potm",  "potx","ppam", 
                                           "pps",  "ppsm",  "ppsx",  "ppt",   "pptm",  "pptx","prc",
                                           "prz",  "ps",    "qpw",   "rtf",   "shw",   "txt", "wcm", 
                                           "wk1",  "wk3",   "wk4",   "wk5",   "wpd",   "wpg", "wps",
                                           "wpt",  "wri",   "xla",   "xlam",  "xlr",   "xls", "xlsb", 
                                           "xlsb", "xlsm",  "xlsx",  "xlt",   "xltm",  "xltx" };

        // Other extension types
        static public String[] OTH_EXT = { "HTM",  "HTML",  "TMP",  "ZIP",   "RAR",  "BIN",
                                           "LOG",  "IMG",   "ISO",  "OLD"};

        #endregion

        #region volume infomation

        /// <summary>
        /// Tallies for one volume and its backup. Per category it holds four parallel ArrayIndexer
        /// lists that share positions: extension name, size, file count and selection flag. It also
        /// holds the category's summed size and count, a selection total and a checkbox state. The
        /// constructor fills all of it by querying Globals.extract.
        /// </summary>
        public class drv
        {
            public string      drive;
            public string      backup;
            public int         selCategory;
            public float       selected;
            public float       files;

            /// <summary>
            /// Length of each category's lists, seeded from EXT_COUNT. The loops in the constructor
            /// and in SizeExtensions run from 0 up to these values.
            /// </summary>
            public long        vid_count;
            public long        mus_count;
            public long        pic_count;
            public long        off_count;
            public long        oth_count;

            /// <summary>
            /// Sum of every entry in the category's size list, recomputed from scratch by
            /// SizeExtensions.
            /// </summary>
            public long        vid_size;
            public long        mus_size;
            public long        pic_size;
            public long        off_size;
            public long        oth_size;

            /// <summary>
            /// Sum of every entry in the category's file-count list, recomputed alongside the
            /// sizes.
            /// </summary>
            public long        vid_num;
            public long        mus_num;
            public long        pic_num;
            public long        off_num;
            public long        oth_num;

            /// <summary>
            /// Set to 0 by SizeExtensions; nothing in this class adds to them.
            /// </summary>
            public long        vid_sel;
            public long        mus_sel;
            public long        pic_sel;
            public long        off_sel;
            public long        oth_sel;

            /// <summary>
            /// Category checkbox states. After construction they are always Unchecked, whatever
            /// initTrue was.
            /// </summary>
            public CheckState  vid_chk;
            public CheckState  mus_chk;
            public CheckState  pic_chk;
            public CheckState  off_chk;
            public CheckState  oth_chk;

            /// <summary>
            /// Picture lists: at index i, _ext holds the extension string, _size and _num hold its
            /// boxed long size and file count, and _sel holds its boxed bool selection flag. The
            /// video, music, office and other groups below use the same layout.
            /// </summary>
            public ArrayIndexer lstPic_size;
            public ArrayIndexer lstPic_sel;
            public ArrayIndexer lstPic_ext;
            public ArrayIndexer lstPic_num;

            public ArrayIndexer lstVid_size;
            public ArrayIndexer lstVid_sel;
            public ArrayIndexer lstVid_ext;
            public ArrayIndexer lstVid_num;

            public ArrayIndexer lstMus_size;
            public ArrayIndexer lstMus_sel;
            public ArrayIndexer lstMus_ext;
            public ArrayIndexer lstMus_num;

            public ArrayIndexer lstOff_size;
            public ArrayIndexer lstOff_sel;
            public ArrayIndexer lstOff_ext;
            public ArrayIndexer lstOff_num;

            public ArrayIndexer lstOth_size;
            public ArrayIndexer lstOth_sel;
            public ArrayIndexer lstOth_ext;
            public ArrayIndexer lstOth_num;

            /// <summary>
            /// Starts true; this class never changes it.
            /// </summary>
            public bool fit = true;

            /// <summary>
            /// drvNum is zero-based here and is passed to extract as drvNum+1, so drvNum 0 requests
            /// volume 1 and its backup volume. initTrue becomes every per-extension selection flag.
            /// Globals.extract must already be assigned.
            /// </summary>
            public drv(int drvNum, bool initTrue)
            {
                drive = Globals.extract.ScanlessGetSystemSetVolume(drvNum+1);
                backup = Globals.extract.ScanlessGetSystemSetBackupVolume(drvNum+1);
                selCategory = -1;

                // The int cast is needed because an enum does not convert implicitly to a number;
                // the result then widens to long.
                pic_count = (int) EXT_COUNT.PIC_CNT;
                vid_count = (int) EXT_COUNT.VID_CNT;
                mus_count = (int) EXT_COUNT.MUS_CNT;
                off_count = (int) EXT_COUNT.OFF_CNT;
                oth_count = (int) EXT_COUNT.OTH_CNT;

                // Each list gets its own ArrayList, so no two lists share storage even though all
                // start empty.
                lstPic_size = new ArrayIndexer(new ArrayList());
                lstPic_num  = new ArrayIndexer(new ArrayList());
                lstPic_sel  = new ArrayIndexer(new ArrayList());
                lstPic_ext  = new ArrayIndexer(new ArrayList());

                lstVid_size = new ArrayIndexer(new ArrayList());
                lstVid_num  = new ArrayIndexer(new ArrayList());
                lstVid_sel  = new ArrayIndexer(new ArrayList());
                lstVid_ext  = new ArrayIndexer(new ArrayList());

                lstMus_size = new ArrayIndexer(new ArrayList());
                lstMus_num  = new ArrayIndexer(new ArrayList());
                lstMus_sel  = new ArrayIndexer(new ArrayList());
                lstMus_ext  = new ArrayIndexer(new ArrayList());

                lstOff_size = new ArrayIndexer(new ArrayList());
                lstOff_num  = new ArrayIndexer(new ArrayList());
                lstOff_sel  = new ArrayIndexer(new ArrayList());
                lstOff_ext  = new ArrayIndexer(new ArrayList());

                lstOth_size = new ArrayIndexer(new ArrayList());
                lstOth_num  = new ArrayIndexer(new ArrayList());
                lstOth_sel  = new ArrayIndexer(new ArrayList());
                lstOth_ext  = new ArrayIndexer(new ArrayList());

                // Add is required here because the ArrayList index setter throws for any index at
                // or beyond Count. SizeExtensions can therefore only write into positions these
                // loops create. The 0L placeholders give each list its full length before the real
                // values arrive.
                for (int i=0; i<pic_count; i++)
                {
                    lstPic_size.objArray.Add(0L);
                    lstPic_num.objArray.Add(0L);
                    lstPic_sel.objArray.Add(initTrue);
                    // Copies the name from the static array, so each _ext list keeps that array's
                    // order and letter case.
                    lstPic_ext.objArray.Add(PIC_EXT[i]);
                }

                for (int i=0; i<vid_count; i++)
                {
                    lstVid_size.objArray.Add(0L);
                    lstVid_num.objArray.Add(0L);
                    lstVid_sel.objArray.Add(initTrue);
                    lstVid_ext.objArray.Add(VID_EXT[i]);
                }

                for (int i=0; i<mus_count; i++)
                {
                    lstMus_size.objArray.Add(0L);
                    lstMus_num.objArray.Add(0L);
                    lstMus_sel.objArray.Add(initTrue);
                    lstMus_ext.objArray.Add(MUS_EXT[i]);
                }

                for (int i=0; i<off_count; i++)
                {
                    lstOff_size.objArray.Add(0L);
                    lstOff_num.objArray.Add(0L);
                    lstOff_sel.objArray.Add(initTrue);
                    lstOff_ext.objArray.Add(OFF_EXT[i]);
                }

                for (int i=0; i<oth_count; i++)
                {
                    lstOth_size.objArray.Add(0L);
                    lstOth_num.objArray.Add(0L);
                    lstOth_sel.objArray.Add(initTrue);
                    lstOth_ext.objArray.Add(OTH_EXT[i]);
                }

                // Checkboxes start Unchecked even when initTrue has marked every extension
                // selected.
                pic_chk = CheckState.Unchecked;
                vid_chk = CheckState.Unchecked;
                mus_chk = CheckState.Unchecked;
                off_chk = CheckState.Unchecked;
                oth_chk = CheckState.Unchecked;

                // Runs last because it assigns into list positions that must already exist.
                SizeExtensions();
            }
            /// <summary>
            /// For each category, asks extract for the size and file count of every tracked
            /// extension on this drive, stores both at that extension's index and sums them into
            /// the category totals. Example: if the picture queries return 300 for JPG, 200 for PNG
            /// and 0 for all others, pic_size ends at 500. Each total is zeroed before its loop, so
            /// a second run replaces earlier results instead of adding to them.
            /// </summary>
            private void SizeExtensions()
            {
                int i;

                pic_size = 0;
                pic_num = 0;
                for(i=0; i<pic_count; i++)
                {
                    // The stored result is unboxed with (long) two lines below, which succeeds
                    // only if the boxed value is exactly a long.
                    lstPic_size.objArray[i] = extract.ExclusionsSizeExtension((String)lstPic_ext.objArray[i], drive);
                    lstPic_num.objArray[i] = extract.ExclusionsNumExtension((String)lstPic_ext.objArray[i], drive);
                    pic_size += (long) lstPic_size.objArray[i];
                    pic_num += (long) lstPic_num.objArray[i];
                }
                pic_sel = 0;

                vid_size = 0;
                vid_num = 0;
                for(i=0; i<vid_count; i++)
                {
                    lstVid_size.objArray[i] = extract.ExclusionsSizeExtension((String)lstVid_ext.objArray[i], drive);
                    lstVid_num.objArray[i] = extract.ExclusionsNumExtension((String)lstVid_ext.objArray[i], drive);
                    vid_size += (long) lstVid_size.objArray[i];
                    vid_num += (long) lstVid_num.objArray[i];
                }
                vid_sel = 0;

                mus_size = 0;
                mus_num = 0;
                for(i=0; i<mus_count; i++)
                {
                    lstMus_size.objArray[i] = extract.ExclusionsSizeExtension((String)lstMus_ext.objArray[i], drive);
                    lstMus_num.objArray[i] = extract.ExclusionsNumExtension((String)lstMus_ext.objArray[i], drive);
                    mus_size += (long) lstMus_size.objArray[i];
                    mus_num += (long) lstMus_num.objArray[i];
                }
                mus_sel = 0;

                off_size = 0;
                off_num = 0;
                for(i=0; i<off_count; i++)
                {
                    lstOff_size.objArray[i] = extract.ExclusionsSizeExtension((String)lstOff_ext.objArray[i], drive);
                    lstOff_num.objArray[i] = extract.ExclusionsNumExtension((String)lstOff_ext.objArray[i], drive);
                    off_size += (long) lstOff_size.objArray[i];
                    off_num += (long) lstOff_num.objArray[i];
                }
                off_sel = 0;

                oth_size = 0;
                oth_num = 0;
                for(i=0; i<oth_count; i++)
                {
                    lstOth_size.objArray[i] = extract.ExclusionsSizeExtension((String)lstOth_ext.objArray[i], drive);
                    lstOth_num.objArray[i] = extract.ExclusionsNumExtension((String)lstOth_ext.objArray[i], drive);
                    oth_size += (long) lstOth_size.objArray[i];
                    oth_num += (long) lstOth_num.objArray[i];
                }
                oth_sel = 0;
            }
        }
        #endregion
        #region Array Index


        /// <summary>
        /// Wraps an ArrayList that can be reached three ways: objArray directly, obj for indexed
        /// reads and writes, and objs for a copy. obj goes back through this wrapper on every
        /// access. So when a drvXxx setter reassigns objArray, obj sees the new list without being
        /// rebuilt.
        /// </summary>
        public class ArrayIndexer
        {
            /// <summary>
            /// Created once in the constructor and never replaced.
            /// </summary>
            public readonly ObjectCollection obj;
            public ArrayList objArray;

            public ArrayIndexer(ArrayList initialObj)
            {
                objArray = initialObj;
                obj = new ObjectCollection(this);
            }

            /// <summary>
            /// Builds a new ArrayList holding the same element references on every call. Adding to
            /// or removing from the copy leaves objArray unchanged.
            /// </summary>
            public ArrayList objs
            {
                get
                {
                    return new ArrayList((ICollection)objArray);
                }
            }

            public class ObjectCollection
            {
                private readonly ArrayIndexer arrayList;

                internal ObjectCollection(ArrayIndexer d)
                {
                    arrayList = d;
                }

                /// <summary>
                /// index must be from 0 to Count-1; ArrayList throws ArgumentOutOfRangeException
                /// otherwise. The setter replaces an element and cannot grow the list.
                /// </summary>
                public object this[int index]
                {
                    get
                    {
                        return arrayList.objArray[index];
                    }
                    set
                    {
                        arrayList.objArray[index] = value;
                    }
                }

                public int Count
                {
                    get
                    {
                        return arrayList.objArray.Count;
                    }
                }
            }
        }
        #endregion
        #region Variable holder
        #region index drive array and get 1
        /// <summary>
        /// Chooses the Drv entry that every drvXxx property below uses. Drv must be assigned first,
        /// and drv_index must be a valid index into it, or each property throws.
        /// </summary>
        public int         drv_index;
        public int         drv_count;

        public drv[]       Drv;
        /// <summary>
        /// Setting it replaces the whole drv at drv_index, so later reads through the other
        /// properties return the new object's values.
        /// </summary>
        public drv drvCurrent
        {
            get{ return Drv[drv_index];}
            set{ Drv[drv_index] = value; }
        }
        #endregion
        #region pic Variables
        /// <summary>
        /// Like every property below, it resolves Drv[drv_index] at the moment of the call.
        /// Changing drv_index therefore switches all of them to another volume at once.
        /// </summary>
        public long drvPicSize
        {
            get{ return Drv[drv_index].pic_size;}
            set{ Drv[drv_index].pic_size = value; }
        }
        public long drvPicNum
        {
            get{ return Drv[drv_index].pic_num;}
            set{ Drv[drv_index].pic_num = value; }
        }
        public long drvPicSel
        {
            get{ return Drv[drv_index].pic_sel;}
            set{ Drv[drv_index].pic_sel = value; }
        }
        /// <summary>
        /// The _z, _s, _x and _n properties return the live lists of sizes, selection flags,
        /// extension names and file counts, not copies, so edits made through them change the drv.
        /// Setting one replaces the list inside its ArrayIndexer.
        /// </summary>
        public ArrayList drvPic_z
        {
            get{ return Drv[drv_index].lstPic_size.objArray;}
            set{ Drv[drv_index].lstPic_size.objArray = value; }
        }
        public ArrayList drvPic_s
        {
            get{ return Drv[drv_index].lstPic_sel.objArray;}
            set{ Drv[drv_index].lstPic_sel.objArray = value; }
        }
        public ArrayList drvPic_x
        {
            get { return Drv[drv_index].lstPic_ext.objArray; }
            set { Drv[drv_index].lstPic_ext.objArray = value; }
        }
        public ArrayList drvPic_n
        {
            get { return Drv[drv_index].lstPic_num.objArray; }
            set { Drv[drv_index].lstPic_num.objArray = value; }
        }
        public long drvPicCnt
        {
            get { return Drv[drv_index].pic_count; }
            set { Drv[drv_index].pic_count = value; }
        }
        /// <summary>
        /// Only stores the state; setting it does not touch the per-extension flags in drvPic_s.
        /// </summary>
        public CheckState drvPicChk
        {
            get{ return Drv[drv_index].pic_chk;}
            set{ Drv[drv_index].pic_chk = value; }
        }
        #endregion
        #region vid Variables
        /// <summary>
        /// Same pattern as the pic group, for the current drv's video tallies and lists.
        /// </summary>
        public long drvVidSize
        {
            get{ return Drv[drv_index].vid_size;}
            set{ Drv[drv_index].vid_size = value; }
        }
        public long drvVidNum
        {
            get{ return Drv[drv_index].vid_num;}
            set{ Drv[drv_index].vid_num = value; }
        }
        public long drvVidSel
        {
            get{ return Drv[drv_index].vid_sel;}
            set{ Drv[drv_index].vid_sel = value; }
        }
        public ArrayList drvVid_z
        {
            get{ return Drv[drv_index].lstVid_size.objArray;}
            set{ Drv[drv_index].lstVid_size.objArray = value; }
        }
        public ArrayList drvVid_s
        {
            get{ return Drv[drv_index].lstVid_sel.objArray;}
            set{ Drv[drv_index].lstVid_sel.objArray = value; }
        }
        public ArrayList drvVid_x
        {
            get { return Drv[drv_index].lstVid_ext.objArray; }
            set { Drv[drv_index].lstVid_ext.objArray = value; }
        }
        public ArrayList drvVid_n
        {
            get { return Drv[drv_index].lstVid_num.objArray; }
            set { Drv[drv_index].lstVid_num.objArray = value; }
        }
        public long drvVidCnt
        {
            get { return Drv[drv_index].vid_count; }
            set { Drv[drv_index].vid_count = value; }
        }
        public CheckState drvVidChk
        {
            get{ return Drv[drv_index].vid_chk;}
            set{ Drv[drv_index].vid_chk = value; }
        }
        #endregion
        #region mus Variables
        /// <summary>
        /// Same pattern as the pic group, for the current drv's music tallies and lists.
        /// </summary>
        public long drvMusSize
        {
            get{ return Drv[drv_index].mus_size;}
            set{ Drv[drv_index].mus_size = value; }
        }
        public long drvMusNum
        {
            get{ return Drv[drv_index].mus_num;}
            set{ Drv[drv_index].mus_num = value; }
        }
        public long drvMusSel
        {
            get{ return Drv[drv_index].mus_sel;}
            set{ Drv[drv_index].mus_sel = value; }
        }
        public ArrayList drvMus_z
        {
            get{ return Drv[drv_index].lstMus_size.objArray;}
            set{ Drv[drv_index].lstMus_size.objArray = value; }
        }
        public ArrayList drvMus_s
        {
            get{ return Drv[drv_index].lstMus_sel.objArray;}
            set{ Drv[drv_index].lstMus_sel.objArray = value; }
        }
        public ArrayList drvMus_x
        {
            get { return Drv[drv_index].lstMus_ext.objArray; }
            set { Drv[drv_index].lstMus_ext.objArray = value; }
        }
        public ArrayList drvMus_n
        {
            get { return Drv[drv_index].lstMus_num.objArray; }
            set { Drv[drv_index].lstMus_num.objArray = value; }
        }
        public long drvMusCnt
        {
            get { return Drv[drv_index].mus_count; }
            set { Drv[drv_index].mus_count = value; }
        }
        public CheckState drvMusChk
        {
            get{ return Drv[drv_index].mus_chk;}
            set{ Drv[drv_index].mus_chk = value; }
        }
        #endregion
        #region off Variables
        /// <summary>
        /// Same pattern as the pic group, for the current drv's office tallies and lists.
        /// </summary>
        public long drvOffSize
        {
            get{ return Drv[drv_index].off_size;}
            set{ Drv[drv_index].off_size = value; }
        }
        public long drvOffNum
        {
            get{ return Drv[drv_index].off_num;}
            set{ Drv[drv_index].off_num = value; }
        }
        public long drvOffSel
        {
            get{ return Drv[drv_index].off_sel;}
            set{ Drv[drv_index].off_sel = value; }
        }
        public ArrayList drvOff_z
        {
            get{ return Drv[drv_index].lstOff_size.objArray;}
            set{ Drv[drv_index].lstOff_size.objArray = value; }
        }
        public ArrayList drvOff_s
        {
            get{ return Drv[drv_index].lstOff_sel.objArray;}
            set{ Drv[drv_index].lstOff_sel.objArray = value; }
        }
        public ArrayList drvOff_x
        {
            get { return Drv[drv_index].lstOff_ext.objArray; }
            set { Drv[drv_index].lstOff_ext.objArray = value; }
        }
        public ArrayList drvOff_n
        {
            get { return Drv[drv_index].lstOff_num.objArray; }
            set { Drv[drv_index].lstOff_num.objArray = value; }
        }
        public long drvOffCnt
        {
            get { return Drv[drv_index].off_count; }
            set { Drv[drv_index].off_count = value; }
        }
        public CheckState drvOffChk
        {
            get{ return Drv[drv_index].off_chk;}
            set{ Drv[drv_index].off_chk = value; }
        }
        #endregion
        #region oth Variables
        
        /// <summary>
        /// Same pattern as the pic group, for the current drv's other-category tallies and lists.
        /// </summary>
        public long drvOthSize
        {
            get{ return Drv[drv_index].oth_size;}
            set{ Drv[drv_index].oth_size = value; }
        }
        public long drvOthNum
        {
            get{ return Drv[drv_index].oth_num;}
            set{ Drv[drv_index].oth_num = value; }
        }
        public long drvOthSel
        {
            get{ return Drv[drv_index].oth_sel;}
            set{ Drv[drv_index].oth_sel = value; }
        }
        public ArrayList drvOth_z
        {
            get{ return Drv[drv_index].lstOth_size.objArray;}
            set{ Drv[drv_index].lstOth_size.objArray = value; }
        }
        public ArrayList drvOth_s
        {
            get{ return Drv[drv_index].lstOth_sel.objArray;}
            set{ Drv[drv_index].lstOth_sel.objArray = value; }
        }
        public ArrayList drvOth_x
        {
            get { return Drv[drv_index].lstOth_ext.objArray; }
            set { Drv[drv_index].lstOth_ext.objArray = value; }
        }
        public ArrayList drvOth_n
        {
            get { return Drv[drv_index].lstOth_num.objArray; }
            set { Drv[drv_index].lstOth_num.objArray = value; }
        }
        public long drvOthCnt
        {
            get { return Drv[drv_index].oth_count; }
            set { Drv[drv_index].oth_count = value; }
        }
        public CheckState drvOthChk
        {
            get{ return Drv[drv_index].oth_chk;}
            set{ Drv[drv_index].oth_chk = value; }
        }
        #endregion
        #endregion

        #region Size Display

        /// <summary>
        /// Picks the largest threshold that size reaches, divides by it and prints one decimal
        /// place. Values below mega, including negatives, are printed unscaled as KB. Examples: 512
        /// gives 512.0 KB, 1536 gives 1.5 MB, 1048576 gives 1.0 GB and 1073741824 gives 1.0 TB. The
        /// long thresholds are converted to float for the comparisons, and the decimal separator
        /// follows the current culture.
        /// </summary>
        public string GetSizeDisplay(float size)
        {
            if (size >= this.tera)
                return String.Format("{0:0.0} TB", (size / this.tera));
            else if (size >= this.giga)
                return String.Format("{0:0.0} GB", (size / this.giga));
            else if (size >= this.mega)
                return String.Format("{0:0.0} MB", (size / this.mega));
            else
                return String.Format("{0:0.0} KB",  size);
        }

        #endregion

        /// <summary>
        /// Because this constructor is public, any Globals built directly also replaces the shared
        /// static extract with a new ExtractAccess.
        /// </summary>
        public Globals()
        {
            extract = new BBScanless.ExtractAccess();  // Scanless Interface with managed wrapper code
        }

        /// <summary>
        /// Creates the instance on the first call and returns that same object afterwards.
        /// </summary>
        public static Globals GetInstance()
        {
            if (Globals.instance == null)
            {
                Globals.instance = new Globals();    // instantiate
            }
            return Globals.instance;
        }

    }
}
