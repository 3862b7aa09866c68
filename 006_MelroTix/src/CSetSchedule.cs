/*
 * Stores one schedule: a type code, a date and time, a weekday bit mask and the date of the last
 * backup, plus local and database IDs, all exposed through plain get/set properties.
 * IsScheduledForToday works out from the type, the mask and the last-backup date whether a run is
 * due today. HasBeenBackedUpToday checks only the last-backup date. GetScheduleString turns the
 * same fields into display text from localized resource strings and the loader's culture, giving a
 * short form when bDesktop is false and a form with times when it is true. No method writes any
 * field, so callers must set the last-backup properties themselves after a run.
 */
using System;
using System.Runtime.InteropServices;
using GalmeNia;

namespace MelroTix
{
    public class CSetSchedule
    {
        private Int32 nYear;
        private Int32 nMonth;
        private Int32 nDay;
        private Int32 nHour;
        private Int32 nMinute;
        /// <summary>
        /// IsScheduledForToday tests bit 0 for Sunday up to bit 6 for Saturday, so 127 sets all
        /// seven bits, 62 sets bits 1 to 5 and 65 sets bits 0 and 6.
        /// </summary>
        private Int32 nDayOfWeek;
        private Int32 nDayOfMonth;
        /// <summary>
        /// The code handles 0, 1 (a single date), 2 (weekly, using the mask) and 3 (monthly, on
        /// nDay), and any other value is never due and has no text.
        /// </summary>
        private Int32 nType;
        /// <summary>
        /// Both today-checks compare only year, month and day, so the hour, minute and weekday
        /// parts of the last backup do not affect them.
        /// </summary>
        private Int32 nLastBackupYear;
        private Int32 nLastBackupMonth;
        private Int32 nLastBackupDay;
        private Int32 nLastBackupHour;
        private Int32 nLastBackupMinute;
        private Int32 nLastBackupDayOfWeek;
        private string pszLocalID;
        private string pszDatabaseID;
        private string pszLastBackupDatabaseID;

        public CSetSchedule() {  }

        /// <summary>
        /// Returns null when the chosen branch has no case for nType, and the DateTime
        /// constructions below throw ArgumentOutOfRangeException when the stored fields do not form
        /// a valid date or time.
        /// </summary>
        public string GetScheduleString([MarshalAs(UnmanagedType.U1)] bool bDesktop, Int32 nLang)
        {
            string szBuff = null;
            ResourceLoader loader = ResourceLoader.GetInstance();

            // Short form without times; type 1 has no case here, so it yields null.
            if (!bDesktop)
            {
                switch (nType)
                {
                    case 0:
                        szBuff = loader.LoadString("MISC0013");
                        break;
                    case 2:
                        // The three exact masks each get their own string, and any other mask is
                        // spelled out day by day.
                        switch (nDayOfWeek)
                        {
                            case 127:
                                szBuff = loader.LoadString("MISC0010");
                                break;
                            case 62:
                                szBuff = loader.LoadString("MISC0011");
                                break;
                            case 65:
                                szBuff = loader.LoadString("MISC0012");
                                break;
                            default:
                                string szTemp;
                                // Each set bit appends its day string and ", ", bit 0 first; for
                                // example, mask 5 gives the MISC0009 text, a space, then the
                                // strings for bits 0 and 2.
                                szBuff = loader.LoadString("MISC0009");
                                szBuff += " ";
                                if ((nDayOfWeek & 1) != 0)
                                {
                                    szTemp = loader.LoadString("MISC0000");
                                    szBuff += szTemp + ", ";
                                }
                                if ((nDayOfWeek & 2) != 0)
                                {
                                    szTemp = loader.LoadString("MISC0001");
                                    szBuff += szTemp + ", ";
                                }
                                if ((nDayOfWeek & 4) != 0)
                                {
                                    szTemp = loader.LoadString("MISC0002");
                                    szBuff += szTemp + ", ";
                                }
                                if ((nDayOfWeek & 8) != 0)
                                {
                                    szTemp = loader.LoadString("MISC0003");
                                    szBuff += szTemp + ", ";
                                }
                                if ((nDayOfWeek & 16) != 0)
                                {
                                    szTemp = loader.LoadString("MISC0004");
                                    szBuff += szTemp + ", ";
                                }
                                if ((nDayOfWeek & 32) != 0)
                                {
                                    szTemp = loader.LoadString("MISC0005");
                                    szBuff += szTemp + ", ";
                                }
                                if ((nDayOfWeek & 64) != 0)
                                {
                                    szTemp = loader.LoadString("MISC0006");
                                    szBuff += szTemp + ", ";
                                }
                                // Drops the trailing comma and space after the last day, so mask 5
                                // ends right after the bit 2 string.
                                szBuff = szBuff.Remove(szBuff.Length - 2, 2);
                                break;
                        }
                        break;
                    case 3:
                        szBuff = loader.LoadString("MISC0007");
                        // ^1 in the resource text is replaced by the day number, so nDay 15 puts
                        // 15 there.
                        szBuff = szBuff.Replace("^1", nDay.ToString());
                        break;
                }
            }
            else
            {
                switch (nType)
                {
                    case 0:
                        szBuff = loader.LoadString("MISC0014");
                        break;
                    case 1:
                        // Uses the full stored date and time, and "g" prints it as the culture's
                        // short date plus short time.
                        DateTime dTmpOnce = new DateTime(nYear, nMonth, nDay, nHour, nMinute, 0);
                        DateTime dtTimeShown = dTmpOnce;
                        szBuff = dtTimeShown.ToString("g", loader.GetCulture());
                        break;
                    case 2:
                        // The date is fixed because "t" prints only the time, so nHour must be 0
                        // to 23 and nMinute 0 to 59.
                        DateTime dTmp = new DateTime(2000, 1, 1, nHour, nMinute, 0);
                        DateTime dtWeekShown = dTmp;
                        switch (nDayOfWeek)
                        {
                            case 127:
                                // When the low byte of nLang is 0x11, the day label comes before
                                // the time; for any other value the time comes first.
                                if ((nLang & 0xFF) == 0x11)
                                    szBuff = String.Format("{0} {1}", loader.LoadString("MISC0010"), dtWeekShown.ToString("t", loader.GetCulture()));
                                else
                                    szBuff = String.Format("{0} {1}", dtWeekShown.ToString("t", loader.GetCulture()), loader.LoadString("MISC0010"));
                                break;
                            case 62:
                                if ((nLang & 0xFF) == 0x11)
                                    szBuff = String.Format("{0} {1}", loader.LoadString("MISC0011"), dtWeekShown.ToString("t", loader.GetCulture()));
                                else
                                    szBuff = String.Format("{0} {1}", dtWeekShown.ToString("t", loader.GetCulture()), loader.LoadString("MISC0011"));
                                break;
                            case 65:
                                if ((nLang & 0xFF) == 0x11)
                                    szBuff = String.Format("{0} {1}", loader.LoadString("MISC0012"), dtWeekShown.ToString("t", loader.GetCulture()));
                                else
                                    szBuff = String.Format("{0} {1}", dtWeekShown.ToString("t", loader.GetCulture()), loader.LoadString("MISC0012"));
                                break;
                            default:
                                string szTemp;
                                string szDate = null;
                                // For 0x11 the time is held in szDate and appended after the day
                                // list; otherwise szBuff starts with the time and a space, and the
                                // days follow.
                                if ((nLang & 0xFF) == 0x11)
                                    szDate = String.Format("{0} ", dtWeekShown.ToString("t", loader.GetCulture()));
                                else
                                    szBuff = String.Format("{0} ", dtWeekShown.ToString("t", loader.GetCulture()));
                                if ((nDayOfWeek & 1) != 0)
                                {
                                    szTemp = loader.LoadString("MISC0000");
                                    szBuff += szTemp + ", ";
                                }
                                if ((nDayOfWeek & 2) != 0)
                                {
                                    szTemp = loader.LoadString("MISC0001");
                                    szBuff += szTemp + ", ";
                                }
                                if ((nDayOfWeek & 4) != 0)
                                {
                                    szTemp = loader.LoadString("MISC0002");
                                    szBuff += szTemp + ", ";
                                }
                                if ((nDayOfWeek & 8) != 0)
                                {
                                    szTemp = loader.LoadString("MISC0003");
                                    szBuff += szTemp + ", ";
                                }
                                if ((nDayOfWeek & 16) != 0)
                                {
                                    szTemp = loader.LoadString("MISC0004");
                                    szBuff += szTemp + ", ";
                                }
                                if ((nDayOfWeek & 32) != 0)
                                {
                                    szTemp = loader.LoadString("MISC0005");
                                    szBuff += szTemp + ", ";
                                }
                                if ((nDayOfWeek & 64) != 0)
                                {
                                    szTemp = loader.LoadString("MISC0006");
                                    szBuff += szTemp + ", ";
                                }
                                // Only the non-0x11 order trims the final comma and space; for
                                // 0x11 the time text is appended after them.
                                if ((nLang & 0xFF) == 0x11)
                                {
                                    szBuff += szDate;
                                }
                                else
                                {
                                    szBuff = szBuff.Remove(szBuff.Length - 2, 2);
                                }
                                break;
                        }
                        break;
                    case 3:
                        // A January 2000 date accepts any nDay from 1 to 31, and
                        // dtMonthlyShown.Day then equals nDay.
                        DateTime dTmpMonthly = new DateTime(2000, 1, nDay, nHour, nMinute, 0);
                        DateTime dtMonthlyShown = dTmpMonthly;
                        string szTime = String.Format("{0} ", dtMonthlyShown.ToString("t", loader.GetCulture()));
                        string szOnThe = loader.LoadString("MISC0008");
                        szOnThe = szOnThe.Replace("^1", dtMonthlyShown.Day.ToString());
                        // For nDay 3 at 9:05 this gives the MISC0008 text with 3 in place of ^1, a
                        // space, then the short time of 9:05 with a trailing space.
                        szBuff = String.Format("{0} {1}", szOnThe, szTime);
                        break;
                }
            }
            return szBuff;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool HasBeenBackedUpToday()
        {
            // Ignores the schedule type and reads DateTime.Now for each part, so it is true
            // whenever the stored last-backup date equals today's local date.
            return ((DateTime.Now.Year == nLastBackupYear) && (DateTime.Now.Month == nLastBackupMonth) && (DateTime.Now.Day == nLastBackupDay));
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsScheduledForToday()
        {
            bool bScheduled = false;

            DateTime now = DateTime.Now;
            
            // Type 0 is checked before the last-backup date, so it stays due even after a backup
            // today.
            if (nType == 0)
            {
                bScheduled = true;
            }
            else if ((nLastBackupYear == now.Year) && (nLastBackupMonth == now.Month) && (nLastBackupDay == now.Day))
            {
                // Has been already run today
                bScheduled = false;
            }
            else
            {
                // Reached only when the last-backup date is not today.
                switch (nType)
                {
                    // Due only on the exact stored date, so once that day has passed this check
                    // never returns true again.
                    case 1:
                        // Once
                        bScheduled = (now.Year == nYear) && (now.Month == nMonth) && (now.Day == nDay);
                        break;
                    case 2:
                        // Weekly
                        switch (now.DayOfWeek)
                        {
                            // Each weekday shifts the mask to its own bit: mask 62 on a Tuesday
                            // gives 62 >> 2 = 15 and 15 & 1 = 1, so it is due, while on a Sunday
                            // 62 & 1 = 0.
                            case System.DayOfWeek.Sunday:
                                bScheduled = ((nDayOfWeek & 0x01) != 0);
                                break;
                            case System.DayOfWeek.Monday:
                                bScheduled = ((nDayOfWeek >> 1) & 0x01) != 0;
                                break;
                            case System.DayOfWeek.Tuesday:
                                bScheduled = ((nDayOfWeek >> 2) & 0x01) != 0;
                                break;
                            case System.DayOfWeek.Wednesday:
                                bScheduled = ((nDayOfWeek >> 3) & 0x01) != 0;
                                break;
                            case System.DayOfWeek.Thursday:
                                bScheduled = ((nDayOfWeek >> 4) & 0x01) != 0;
                                break;
                            case System.DayOfWeek.Friday:
                                bScheduled = ((nDayOfWeek >> 5) & 0x01) != 0;
                                break;
                            case System.DayOfWeek.Saturday:
                                bScheduled = ((nDayOfWeek >> 6) & 0x01) != 0;
                                break;
                        }
                        break;
                    // Compares only the day of the month, so with nDay 31 a month shorter than 31
                    // days never matches.
                    case 3:
                        // Monthly
                        bScheduled = (now.Day == nDay) ? true : false;
                        break;
                    // Any other type stays false.
                    default:
                        break;
                }
            }

            return bScheduled;
        }

        // PROPERTIES

        public Int32 Year
        {
            // The properties store values as given with no range checks, so invalid values surface
            // only as exceptions in GetScheduleString.
            get { return nYear; }
            set { nYear = value; }
        }
        public Int32 Month
        {
            get { return nMonth; }
            set { nMonth = value; }
        }
        public Int32 Day
        {
            get { return nDay; }
            set { nDay = value; }
        }
        public Int32 Hour
        {
            get { return nHour; }
            set { nHour = value; }
        }
        public Int32 Minute
        {
            get { return nMinute; }
            set { nMinute = value; }
        }
        public Int32 DayOfWeek
        {
            // Returns the raw weekday bit mask, not a System.DayOfWeek value.
            get { return nDayOfWeek; }
            set { nDayOfWeek = value; }
        }
        public Int32 DayOfMonth
        {
            get { return nDayOfMonth; }
            set { nDayOfMonth = value; }
        }
        public Int32 Type
        {
            // Nothing limits this to the codes 0 to 3 that the methods handle.
            get { return nType; }
            set { nType = value; }
        }
        public Int32 LastBackupYear
        {
            get { return nLastBackupYear; }
            set { nLastBackupYear = value; }
        }
        public Int32 LastBackupMonth
        {
            get { return nLastBackupMonth; }
            set { nLastBackupMonth = value; }
        }
        public Int32 LastBackupDay
        {
            get { return nLastBackupDay; }
            set { nLastBackupDay = value; }
        }
        public Int32 LastBackupHour
        {
            get { return nLastBackupHour; }
            set { nLastBackupHour = value; }
        }
        public Int32 LastBackupMinute
        {
            get { return nLastBackupMinute; }
            set { nLastBackupMinute = value; }
        }
        public Int32 LastBackupDayOfWeek
        {
            get { return nLastBackupDayOfWeek; }
            set { nLastBackupDayOfWeek = value; }
        }
        public String DatabaseID
        {
            get { return pszDatabaseID; }
            set { pszDatabaseID = value; }
        }
        public String LocalID
        {
            get { return pszLocalID; }
            set { pszLocalID = value; }
        }
        public String LastBackupDatabaseID
        {
            get { return pszLastBackupDatabaseID; }
            set { pszLastBackupDatabaseID = value; }
        }
    }
}
