/*
 * Reads a line-based key=value configuration file into a ConfigData object for the reader.
 * loadFromFile seeds a dictionary with every recognised key mapped to null and fills only those
 * keys from the file. It echoes each line and entry to the console with secret values masked, then
 * hands the dictionary to dict2ConfigData. That method runs one str2* converter per field in a
 * fixed order, global fields first and then the per-format fields for each of the
 * MAX_CONF_SEGMENTS card formats. It stops at the first converter that returns a nonzero code, so
 * the caller gets either a ConfigData or null, with the reason in the ref error code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Security.Cryptography;
using ZK2000_Armflash.Tools;

namespace ZK2000_Armflash.MReaderConfig
{
    class ConfFileConverter
    {
        /// <summary>
        /// Global key names as they must appear left of '=' in the file; matching is exact and
        /// case-sensitive, and spaces around the key are not trimmed.
        /// </summary>
        private const string K_OFFSYS = "off_sys";
        private const string K_VERSION = "version";
        private const string K_DATALEN = "datalen";
        private const string K_TECHNOLOGY = "techno";
        private const string K_STAMPLEN = "stamplen";
        private const string K_STAMP = "stamp";
        private const string K_STAMPLEN2 = "stamplen2";
        private const string K_STAMP2 = "stamp2";
        private const string K_RELGRANTED = "relgranted";
        private const string K_RELDENIED = "reldenied";
        private const string K_GRANTEDTIME = "grantedtime";
        private const string K_EXTGRANTEDTIME = "extgrantedtime";
        private const string K_DENIEDTIME = "deniedtime";
        private const string K_INPUT1 = "input1";
        private const string K_INPUT2 = "input2";
        private const string K_OPTIONS = "options";
        private const string K_CARDTECH = "cardtech";
        private const string K_DOORID = "doorid";
        private const string K_DOORGROUPS = "doorgroups";
        private const string K_EVENTMASK = "eventmask";
        private const string K_SITEID = "siteid";
        private const string K_APPID = "appid";
        private const string K_APPKEY = "appkey";
        private const string K_PROTOCOL = "protocol";
        private const string K_BAUD = "baud";
        private const string K_ENCRYPTION = "encryption";
        private const string K_GID = "gid";
        private const string K_DID = "did";
        private const string K_BUSADDR = "busaddr";

        /// <summary>
        /// Per-format key suffixes; the full key is "cf" plus the format index plus "_" plus the
        /// suffix, so readlen for format 2 is read from cf2_readlen.
        /// </summary>
        private const string K_CARDTYPE = "cardtype";
        private const string K_ONLOFFL = "onloffl";
        private const string K_READLEN = "readlen";
        private const string K_KEYLEN = "keylen";
        private const string K_KEY = "key";
        private const string K_USEMAD = "usemad";
        private const string K_MADKEY = "madkey";
        private const string K_AID = "aid";
        private const string K_FILENO = "fileno";
        private const string K_KEYNO = "keyno";
        private const string K_CARDFORMAT = "cf";
        private const string K_READSTART = "readstart";
        private const string K_BITCOUNT = "bitcount";
        private const string K_SPECIALFUNCTION = "specialfunction";
        /// <summary>
        /// Result codes: ERR_OK is 0, negative codes are file-level failures, and positive codes
        /// name the field whose conversion failed.
        /// </summary>
        public const int ERR_OK = 0;
        public const int ERR_NOFILE = -1;
        public const int ERR_FILESIZE = -2;
        public const int ERR_EMPTYFILE = -3;
        public const int ERR_FILENOTOPEN = -4;
        public const int ERR_SAVEFILE = -5;
        public const int ERR_OFFSYS = 1;
        public const int ERR_DATALEN = 2;
        public const int ERR_TECHNOLOGY = 3;
        public const int ERR_STAMPLEN = 4;
        public const int ERR_STAMP = 5;
        public const int ERR_RELGRANTED = 6;
        public const int ERR_RELDENIED = 7;
        public const int ERR_GRANTEDTIME = 8;
        public const int ERR_DENIEDTIME = 9;
        public const int ERR_INPUT1 = 10;
        public const int ERR_INPUT2 = 11;
        public const int ERR_OPTIONS = 12;
        public const int ERR_CARDTECH = 13;
        public const int ERR_DOORID = 14;
        public const int ERR_DOORGROUPS = 15;
        public const int ERR_EVENTMASK = 16;
        public const int ERR_SITEID = 17;
        public const int ERR_APPID = 18;
        public const int ERR_APPKEY = 19;
        public const int ERR_STAMPLEN2 = 20;
        public const int ERR_STAMP2 = 21;
        public const int ERR_PROTOCOL = 22;
        public const int ERR_GIDDID = 23;
        public const int ERR_BUSADDR = 24;
        public const int ERR_ENCRYPTION = 25;
        public const int ERR_BAUD = 26;
        public const int ERR_AID = 27;
        public const int ERR_BITCOUNT = 28;
        public const int ERR_CARDTYPE = 29;
        public const int ERR_FILENO = 30;
        public const int ERR_KEYLEN = 31;
        public const int ERR_KEYNO = 32;
        public const int ERR_MADKEY = 33;
        public const int ERR_ONLOFFL = 34;
        public const int ERR_READLEN = 35;
        public const int ERR_READSTART = 36;
        public const int ERR_SPECIALFUNCTION = 37;
        public const int ERR_USEMAD = 38;
        public const int ERR_EXTGRANTEDTIME = 39;

        /// <summary>
        /// Always assigns err. It is ERR_FILENOTOPEN when opening or reading throws, otherwise the
        /// code from dict2ConfigData, and the result is null whenever err is nonzero. An empty file
        /// still reaches conversion and fails at the first required field, off_sys, with
        /// ERR_OFFSYS.
        /// </summary>
        public static ConfigData loadFromFile(String fileName, ref int err)
        {
            err = ERR_OK;
            Dictionary<String, String> parmsDict = new Dictionary<String, String>();
            // Seeding fixes the accepted key set: addDictItem only overwrites keys already
            // present, and a seeded key the file never sets stays null, which the converters read
            // as absent.
            prepareDict(parmsDict);
            try
            {
                using (StreamReader sr1 = new StreamReader(fileName))
                {
                    if (sr1 == null)
                    {
                        err = ERR_NOFILE;
                        return null;
                    }
                    String line;
                    while ((line = sr1.ReadLine()) != null)
                    {
                        // Each raw line is echoed with any secret value replaced before it is
                        // parsed.
                        Console.WriteLine(maskSecretLine(line));
                        addDictItem(line, parmsDict);
                    }
                    sr1.Close();
                }
            }
            catch (Exception)
            {
                // Any exception from constructing the reader or reading lines, such as a missing
                // path, ends here with a null result.
                err = ERR_FILENOTOPEN;
                return null;
            }
            // Console dump of all seeded keys, showing unset ones as "null" and masking secrets.
            showDict(parmsDict);
            Console.WriteLine("Dict: {0}", parmsDict.Count);
            ConfigData config = dict2ConfigData(parmsDict, ref err);
            Console.WriteLine("DictErr: {0}", err);
            return config;
        }

        /// <summary>
        /// Matches appkey exactly and any key ending in _key or _madkey, such as cf0_key and
        /// cf3_madkey; cf0_keylen does not end in _key, so it is printed in clear.
        /// </summary>
        private static bool isSecretKey(String key)
        {
            return (key == K_APPKEY) || key.EndsWith("_" + K_KEY) || key.EndsWith("_" + K_MADKEY);
        }

        private static String maskSecretLine(String line)
        {
            // Splits at the first '=' only, so a secret value that itself contains '=' is still
            // masked as a whole; lines without '=' come back unchanged.
            String[] kv = line.Split(new char[] { '=' }, 2);
            if ((kv.Length == 2) && isSecretKey(kv[0]))
            {
                return kv[0] + "=***";
            }
            return line;
        }

        /// <summary>
        /// Splits at the first '=', so "cf0_aid=01=2" yields key cf0_aid and value "01=2". Lines
        /// without '=' and keys that were not seeded are ignored, and when a key repeats, the last
        /// line wins. A line like "gid=" stores an empty string rather than null, so the
        /// converter's default is not used and the parse fails.
        /// </summary>
        private static void addDictItem(String line, Dictionary<String, String> dict)
        {
            if (line == null)
            {
                return;
            }
            String[] kv = line.Split(new char[]{'='}, 2);
            if ((kv == null) || (kv.Length != 2))
            { return;}
            if (dict.ContainsKey(kv[0]))
            {
                dict[kv[0]] = kv[1];
            }
        }
        /// <summary>
        /// Converts fields in a fixed order, and the first nonzero code aborts with null, so a file
        /// with several bad fields reports only the earliest. off_sys, datalen, options, cardtech
        /// and appkey are required, while gid, did, busaddr, encryption, baud and protocol fall
        /// back to defaults when absent.
        /// </summary>
        private static ConfigData dict2ConfigData(Dictionary<String, String> dict, ref int err)
        {
            // Indexing cannot throw KeyNotFoundException here because prepareDict always adds
            // version; an absent or non-numeric value leaves version at 0.
            String vers = dict[K_VERSION];
            UInt16 version = 0;
            UInt16.TryParse(vers, out version);
            ConfigData parms = new ConfigData();
            String val = getDictEntry(K_OFFSYS, dict);
            err = str2OfflineSystem(val, parms);
            if (err != ERR_OK)
            {
                return null;
            }
            val = getDictEntry(K_DATALEN, dict);
            err = str2DataLen(val, parms);
            if (err != ERR_OK)
            {
                return null;
            }
            val = getDictEntry(K_OPTIONS, dict);
            err = str2Options(val, parms);
            if (err != ERR_OK)
            {
                return null;
            }
            val = getDictEntry(K_CARDTECH, dict);
            err = str2CardTech(val, parms);
            if (err != ERR_OK)
            {
                return null;
            }
            val = getDictEntry(K_APPKEY, dict);
            err = str2AppKey(val, parms);
            if (err != ERR_OK)
            {
                return null;
            }

            val = getDictEntry(K_GID, dict);
            err = str2Gid(val, parms);
            if (err != ERR_OK)
            {
                return null;
            }
            val = getDictEntry(K_DID, dict);
            err = str2Did(val, parms);
            if (err != ERR_OK)
            {
                return null;
            }
            val = getDictEntry(K_BUSADDR, dict);
            err = str2BusAddr(val, parms);
            if (err != ERR_OK)
            {
                return null;
            }
            val = getDictEntry(K_ENCRYPTION, dict);
            err = str2Encryption(val, parms);
            if (err != ERR_OK)
            {
                return null;
            }

            val = getDictEntry(K_BAUD, dict);
            err = str2Baud(val, parms);
            if (err != ERR_OK)
            {
                return null;
            }

            val = getDictEntry(K_PROTOCOL, dict);
            err = str2Protocol(val, parms);
            if (err != ERR_OK)
            {
                return null;
            }


            // Resets the formats created by the ConfigData constructor; each loop pass then
            // replaces its slot with a newly built CardFormat.
            parms.ClearCardFormats();
            // Every format slot must be fully specified. cardtype, onloffl, readlen, keylen, key,
            // madkey and aid are required for each of cf0_ to cf3_, while usemad, fileno, keyno,
            // readstart, bitcount and specialfunction default to 0.
            for (int formatCount = 0; formatCount < FormatGlobals.MAX_CONF_SEGMENTS; formatCount++)
            {
                String cfPraefix = K_CARDFORMAT + formatCount + "_";
                CardFormat cf = new CardFormat();
                val = getDictEntry(cfPraefix + K_CARDTYPE, dict);
                err = str2CardType(val, cf);
                if (err != ERR_OK)
                {
                    return null;
                }
                val = getDictEntry(cfPraefix + K_ONLOFFL, dict);
                err = str2OnlOffl(val, cf);
                if (err != ERR_OK)
                {
                    return null;
                }
                val = getDictEntry(cfPraefix + K_READLEN, dict);
                err = str2ReadLen(val, cf);
                if (err != ERR_OK)
                {
                    return null;
                }
                val = getDictEntry(cfPraefix + K_KEYLEN, dict);
                err = str2KeyLen(val, cf);
                if (err != ERR_OK)
                {
                    return null;
                }
                val = getDictEntry(cfPraefix + K_KEY, dict);
                err = str2Key(val, cf);
                if (err != ERR_OK)
                {
                    return null;
                }
                val = getDictEntry(cfPraefix + K_USEMAD, dict);
                err = str2UseMad(val, cf);
                if (err != ERR_OK)
                {
                    return null;
                }
                val = getDictEntry(cfPraefix + K_MADKEY, dict);
                err = str2MadKey(val, cf);
                if (err != ERR_OK)
                {
                    return null;
                }
                val = getDictEntry(cfPraefix + K_AID, dict);
                err = str2Aid(val, cf);
                if (err != ERR_OK)
                {
                    return null;
                }
                val = getDictEntry(cfPraefix + K_FILENO, dict);
                err = str2FileNo(val, cf);
                if (err != ERR_OK)
                {
                    return null;
                }
                val = getDictEntry(cfPraefix + K_KEYNO, dict);
                err = str2KeyNo(val, cf);
                if (err != ERR_OK)
                {
                    return null;
                }
                val = getDictEntry(cfPraefix + K_READSTART, dict);
                err = str2ReadStart(val, cf);
                if (err != ERR_OK)
                {
                    return null;
                }
                val = getDictEntry(cfPraefix + K_BITCOUNT, dict);
                err = str2BitCount(val, cf);
                if (err != ERR_OK)
                {
                    return null;
                }
                val = getDictEntry(cfPraefix + K_SPECIALFUNCTION, dict);
                err = str2SpecialFunction(val, cf);
                if (err != ERR_OK)
                {
                    return null;
                }
                parms.CardFormats[formatCount] = cf;
            }
            return parms;
        }
        /// <summary>
        /// Walks the dictionary by position; a Dictionary enumerates Keys and Values in matching
        /// order, so index i pairs each key with its own value.
        /// </summary>
        private static void showDict(Dictionary<String, String> dict)
        {
            for (int i = 0; i < dict.Count; i++)
            {
                String key = dict.Keys.ElementAt(i);
                String value = dict.Values.ElementAt(i);
                Console.WriteLine("Dict[{0}]  {1} = {2}", i, key, value == null ? "null" : (isSecretKey(key) ? "***" : value));
            }
        }

        /// <summary>
        /// Adds 29 global keys plus 13 per-format keys for each of the 4 formats, 81 in total, all
        /// mapped to null; Add throws on a duplicate, so each key name must be distinct.
        /// </summary>
        private static void prepareDict(Dictionary<String, String> dict)
        {
            dict.Add(K_OFFSYS, null);
            dict.Add(K_VERSION, null);
            dict.Add(K_DATALEN, null);
            dict.Add(K_OPTIONS, null);
            dict.Add(K_TECHNOLOGY, null);
            dict.Add(K_CARDTECH, null);
            dict.Add(K_STAMPLEN, null);
            dict.Add(K_STAMP, null);
            dict.Add(K_STAMPLEN2, null);
            dict.Add(K_STAMP2, null);
            dict.Add(K_RELGRANTED, null);
            dict.Add(K_RELDENIED, null);
            dict.Add(K_GRANTEDTIME, null);
            dict.Add(K_EXTGRANTEDTIME, null);
            dict.Add(K_DENIEDTIME, null);
            dict.Add(K_INPUT1, null);
            dict.Add(K_INPUT2, null);
            dict.Add(K_DOORID, null);
            dict.Add(K_DOORGROUPS, null);
            dict.Add(K_EVENTMASK, null);
            dict.Add(K_SITEID, null);
            dict.Add(K_APPID, null);
            dict.Add(K_APPKEY, null);
            dict.Add(K_BUSADDR, null);
            dict.Add(K_GID, null);
            dict.Add(K_DID, null);
            dict.Add(K_ENCRYPTION, null);
            dict.Add(K_BAUD, null);
            dict.Add(K_PROTOCOL, null);
            for (int i = 0; i < FormatGlobals.MAX_CONF_SEGMENTS; i++)
            {
                String cfPraefix = K_CARDFORMAT + i + "_";
                dict.Add(cfPraefix + K_CARDTYPE, null);
                dict.Add(cfPraefix + K_ONLOFFL, null);
                dict.Add(cfPraefix + K_READLEN, null);
                dict.Add(cfPraefix + K_KEYLEN, null);
                dict.Add(cfPraefix + K_KEY, null);
                dict.Add(cfPraefix + K_USEMAD, null);
                dict.Add(cfPraefix + K_MADKEY, null);
                dict.Add(cfPraefix + K_AID, null);
                dict.Add(cfPraefix + K_FILENO, null);
                dict.Add(cfPraefix + K_KEYNO, null);
                dict.Add(cfPraefix + K_READSTART, null);
                dict.Add(cfPraefix + K_BITCOUNT, null);
                dict.Add(cfPraefix + K_SPECIALFUNCTION, null);
            }
        }

        /// <summary>
        /// Returns null both for a key that was never seeded and for a seeded key the file did not
        /// set, and the converters treat both as absent.
        /// </summary>
        private static String getDictEntry(String key, Dictionary<String, String> dict)
        {
            String ret = null;
            try
            {
                ret = dict[key];
            }
            catch (Exception)
            {
                //Do nothing
            }
            return ret;
        }

        /// <summary>
        /// Requires exactly 14 characters, twice SIZE_CARDTECH (7), which Cnv.str2hexByte turns
        /// into the 7 CardTech bytes.
        /// </summary>
        private static int str2CardTech(String val, ConfigData sp)
        {
            if ((val == null) || (val.Length != 14))
            {
                return ERR_CARDTECH;
            }
            Cnv.str2hexByte(val, sp.CardTech, 0, FormatGlobals.SIZE_CARDTECH);
            return ERR_OK;
        }
        /// <summary>
        /// Requires exactly 32 characters, twice SIZE_OPTIONS (16), filling the Options array.
        /// </summary>
        private static int str2Options(String val, ConfigData sp)
        {
            if ((val == null) || (val.Length != 32))
            {
                return ERR_OPTIONS;
            }
            Cnv.str2hexByte(val, sp.Options, 0, FormatGlobals.SIZE_OPTIONS);
            return ERR_OK;
        }
        /// <summary>
        /// Accepts any int and then keeps only the low 16 bits: 70000 is stored as 4464 and -1 as
        /// 65535.
        /// </summary>
        private static int str2DataLen(String val, ConfigData sp)
        {
            if (val == null)
            {
                return ERR_DATALEN;
            }
            int len = 0;
            if (int.TryParse(val, out len) == false)
            {
                return ERR_DATALEN;
            }
            sp.OfflineDataLen = (UInt16)len;
            return ERR_OK;
        }
        /// <summary>
        /// Enum.Parse takes a case-sensitive member name such as Pegasys or a number such as 1. A
        /// numeric string outside the enum, such as 9, still parses and is stored as 9, while an
        /// empty or unknown name throws and maps to ERR_OFFSYS.
        /// </summary>
        private static int str2OfflineSystem(String val, ConfigData sp)
        {
            if (val == null)
            {
                return ERR_OFFSYS;
            }
            try
            {
                FormatGlobals.OFF_SYS enumParsed = (FormatGlobals.OFF_SYS)Enum.Parse(typeof(FormatGlobals.OFF_SYS), val);
                sp.OfflineSystem = (Byte)enumParsed;
            }
            catch (Exception)
            {
                return ERR_OFFSYS;
            }
            return ERR_OK;
        }
        /// <summary>
        /// Absent means 0, and any nonzero integer collapses to 1, so 5 and -2 both store 1.
        /// </summary>
        private static int str2Encryption(String val, ConfigData sp)
        {
            int encr = 0;
            if (val != null)
            {
                if (int.TryParse(val, out encr) == false)
                {
                    return ERR_ENCRYPTION;
                }
            }
            sp.Encryption = (Byte)((encr==0)?0:1);
            return ERR_OK;
        }
        /// <summary>
        /// Absent keeps the default 0x3f; a supplied value must be an integer from 0 to 255.
        /// </summary>
        private static int str2BusAddr(String val, ConfigData sp)
        {
            int busaddr = 0x3f;
            if (val != null)
            {
                if (int.TryParse(val, out busaddr) == false)
                {
                    return ERR_BUSADDR;
                }
                if ((busaddr < 0) || (busaddr > 0xff))
                {
                    return ERR_BUSADDR;
                }
            }
            sp.BusAddr = (byte)busaddr;
            return ERR_OK;
        }
        /// <summary>
        /// Absent keeps 0x41; a supplied value must be 0 to 255, and a failure reports the shared
        /// ERR_GIDDID, which does not tell gid and did apart.
        /// </summary>
        private static int str2Did(String val, ConfigData sp)
        {
            int did = 0x41;
            if (val != null)
            {
                if (int.TryParse(val, out did) == false)
                {
                    return ERR_GIDDID;
                }
                if ((did < 0) || (did > 0xff))
                {
                    return ERR_GIDDID;
                }
            }
            sp.Did = (byte)did;
            return ERR_OK;
        }
        /// <summary>
        /// Same rules and error code as str2Did, applied to Gid.
        /// </summary>
        private static int str2Gid(String val, ConfigData sp)
        {
            int gid = 0x41;
            if (val != null)
            {
                if (int.TryParse(val, out gid) == false)
                {
                    return ERR_GIDDID;
                }
                if ((gid < 0) || (gid > 0xff))
                {
                    return ERR_GIDDID;
                }
            }
            sp.Gid = (byte)gid;
            return ERR_OK;
        }
        /// <summary>
        /// Stores a BAUDRATE_READER code, and absent gives 6 (B38400). 1 to 6 are taken as reader
        /// codes as they stand; any other value must be a BAUDRATE_TSM member and is mapped, so 96
        /// becomes B9600 and then 4. Values such as 0, 7 or 9600 return ERR_BAUD.
        /// </summary>
        private static int str2Baud(String val, ConfigData sp)
        {
            int baud = 0x06;
            if (val != null)
            {
                if (int.TryParse(val, out baud) == false)
                {
                    return ERR_BAUD;
                }
                if (!Enum.IsDefined(typeof(FormatGlobals.BAUDRATE_READER), baud))
                {
                    if (!Enum.IsDefined(typeof(FormatGlobals.BAUDRATE_TSM), baud))
                    {
                        return ERR_BAUD;
                    }
                    else
                    {
                        baud = BaudTsmToBaudReader((FormatGlobals.BAUDRATE_TSM)baud);
                    }
                }
            }
            sp.BaudRate = (byte)baud;
            return ERR_OK;
        }
        /// <summary>
        /// Maps each TSM member to the reader member of the same name; an unlisted value would give
        /// 0, but str2Baud calls this only after Enum.IsDefined has passed.
        /// </summary>
        private static int BaudTsmToBaudReader(FormatGlobals.BAUDRATE_TSM baud)
        {
            int baudOut = 0;
            switch (baud)
            {
                case FormatGlobals.BAUDRATE_TSM.B1200:
                    baudOut = (int)FormatGlobals.BAUDRATE_READER.B1200;
                    break;
                case FormatGlobals.BAUDRATE_TSM.B2400:
                    baudOut = (int)FormatGlobals.BAUDRATE_READER.B2400;
                    break;
                case FormatGlobals.BAUDRATE_TSM.B4800:
                    baudOut = (int)FormatGlobals.BAUDRATE_READER.B4800;
                    break;
                case FormatGlobals.BAUDRATE_TSM.B9600:
                    baudOut = (int)FormatGlobals.BAUDRATE_READER.B9600;
                    break;
                case FormatGlobals.BAUDRATE_TSM.B19200:
                    baudOut = (int)FormatGlobals.BAUDRATE_READER.B19200;
                    break;
                case FormatGlobals.BAUDRATE_TSM.B38400:
                    baudOut = (int)FormatGlobals.BAUDRATE_READER.B38400;
                    break;
            }
            return baudOut;
        }
        /// <summary>
        /// Absent defaults to PROTOCOL_DATASEC (3); a supplied value must be 1, 2 or 3.
        /// </summary>
        private static int str2Protocol(String val, ConfigData sp)
        {
            int prot = (int)FormatGlobals.PROTOCOL.PROTOCOL_DATASEC;
            if (val != null)
            {
                if (int.TryParse(val, out prot) == false)
                {
                    return ERR_PROTOCOL;
                }
                if (!Enum.IsDefined(typeof(FormatGlobals.PROTOCOL), prot))
                {
                    return ERR_PROTOCOL;
                }
            }
            sp.Protocol = (Byte)prot;
            return ERR_OK;
        }
        /// <summary>
        /// Absent gives 0. A supplied value must parse as UInt16 (0 to 65535, negatives fail) and
        /// is then cut to its low byte, so 300 is stored as 44.
        /// </summary>
        private static int str2ReadStart(String val, CardFormat ce)
        {
            UInt16 start = 0;
            if ((val!=null) && (UInt16.TryParse(val, out start) == false))
            {
                return ERR_READSTART;
            }
            ce.ReadStart = (Byte)start;
            return ERR_OK;
        }
        /// <summary>
        /// Same UInt16-then-low-byte handling as str2ReadStart, stored in BitsToSend.
        /// </summary>
        private static int str2BitCount(String val, CardFormat ce)
        {
            UInt16 count = 0;
            if ((val != null) && (UInt16.TryParse(val, out count) == false))
            {
                return ERR_BITCOUNT;
            }
            ce.BitsToSend = (Byte)count;
            return ERR_OK;
        }
        /// <summary>
        /// Same UInt16-then-low-byte handling, stored in SpecialFormat.
        /// </summary>
        private static int str2SpecialFunction(String val, CardFormat ce)
        {
            UInt16 specialFunction = 0;
            if ((val != null) && (UInt16.TryParse(val, out specialFunction) == false))
            {
                return ERR_SPECIALFUNCTION;
            }
            ce.SpecialFormat = (Byte)specialFunction;
            return ERR_OK;
        }
        /// <summary>
        /// Same UInt16-then-low-byte handling, stored in MifareKeyNo.
        /// </summary>
        private static int str2KeyNo(String val, CardFormat cf)
        {
            UInt16 keyno = 0;
            if ((val!=null) && (UInt16.TryParse(val, out keyno) == false))
            {
                return ERR_KEYNO;
            }
            cf.MifareKeyNo = (Byte)keyno;
            return ERR_OK;
        }
        /// <summary>
        /// Same UInt16-then-low-byte handling, stored in MifareSectorOrFile.
        /// </summary>
        private static int str2FileNo(String val, CardFormat cf)
        {
            UInt16 fileno = 0;
            if ((val != null)&&(UInt16.TryParse(val, out fileno) == false))
            {
                return ERR_FILENO;
            }
            cf.MifareSectorOrFile = (Byte)fileno;
            return ERR_OK;
        }

        /// <summary>
        /// Required, with at least 6 characters; only AID_SIZE (3) bytes are requested from
        /// Cnv.str2hexByte for Aid.
        /// </summary>
        private static int str2Aid(String val, CardFormat cf)
        {
            if ((val==null)|| (val.Length < 6))
            {
                return ERR_AID;
            }
            Cnv.str2hexByte(val, cf.Aid, 0, FormatGlobals.AID_SIZE);
            return ERR_OK;
        }

        /// <summary>
        /// Required, with at least 32 characters. The byte buffer is half the string length, so 32
        /// or 33 characters give 16 bytes and 40 give 20, and the result of AesCrypto.decrypt
        /// replaces MifareMadKey.
        /// </summary>
        private static int str2MadKey(String val, CardFormat cf)
        {
            if (val == null)
            {
                return ERR_MADKEY;
            }
            if (val.Length < 32)
            { 
                return ERR_MADKEY;
            }
            byte[] key = new byte[val.Length / 2];
            Cnv.str2hexByte(val, key, 0, key.Length);
            cf.MifareMadKey = AesCrypto.decrypt(key);
            return ERR_OK;
        }
        /// <summary>
        /// Absent gives 0; otherwise uses the same UInt16-then-low-byte handling, stored in UseMad.
        /// </summary>
        private static int str2UseMad(String val, CardFormat cf)
        {
            UInt16 usemad = 0;
            if ((val != null)&&(UInt16.TryParse(val, out usemad) == false))
            {
                return ERR_USEMAD;
            }
            cf.UseMad = (Byte)usemad;
            return ERR_OK;
        }

        /// <summary>
        /// Required, with at least 32 characters and the same half-length buffer as str2MadKey; the
        /// decrypt result goes to StampOrKey, and failures report ERR_APPKEY, the same code as the
        /// global appkey.
        /// </summary>
        private static int str2Key(String val, CardFormat cf)
        {
            if (val == null)
            {
                return ERR_APPKEY;
            }
            if (val.Length < 32)
            { 
                return ERR_APPKEY;
            }
            byte[] key = new byte[val.Length / 2];
            Cnv.str2hexByte(val, key, 0, key.Length);
            cf.StampOrKey = AesCrypto.decrypt(key);
            return ERR_OK;
        }

        /// <summary>
        /// Required; parsed as UInt16 with the low byte kept in StampOrKeyLen.
        /// </summary>
        private static int str2KeyLen(String val, CardFormat cf)
        {
            if (val == null)
            {
                return ERR_KEYLEN;
            }
            UInt16 tmp = 0;
            if (UInt16.TryParse(val, out tmp) == false)
            {
                return ERR_KEYLEN;
            }
            cf.StampOrKeyLen = (Byte)tmp;
            return ERR_OK;
        }

        /// <summary>
        /// Required; parsed as UInt16 with the low byte kept in ReadLen.
        /// </summary>
        private static int str2ReadLen(String val, CardFormat cf)
        {
            if (val == null)
            {
                return ERR_READLEN;
            }
            UInt16 tmp = 0;
            if (UInt16.TryParse(val, out tmp) == false)
            {
                return ERR_READLEN;
            }
            cf.ReadLen = (Byte)tmp;
            return ERR_OK;
        }

        /// <summary>
        /// Required; parsed as UInt16 with the low byte kept in OnlOffl.
        /// </summary>
        private static int str2OnlOffl(String val, CardFormat cf)
        {
            if (val == null)
            {
                return ERR_ONLOFFL;
            }
            UInt16 tmp = 0;
            if (UInt16.TryParse(val, out tmp) == false)
            {
                return ERR_ONLOFFL;
            }
            cf.OnlOffl = (Byte)tmp;
            return ERR_OK;
        }

        /// <summary>
        /// Required; parsed as UInt16 with the low byte kept in CardType.
        /// </summary>
        private static int str2CardType(String val, CardFormat cf)
        {
            if (val == null)
            {
                return ERR_CARDTYPE;
            }
            UInt16 tmp = 0;
            if (UInt16.TryParse(val, out tmp) == false)
            {
                return ERR_CARDTYPE;
            }
            cf.CardType = (Byte)tmp;
            return ERR_OK;
        }

        /// <summary>
        /// Fills a CardFormat's Aid from at least 6 characters, like str2Aid, but reports
        /// ERR_APPID.
        /// </summary>
        private static int str2AppId(String val, CardFormat sp)
        {
            if (val == null)
            {
                return ERR_APPID;
            }
            if ((val.Length < 6))
            {
                return ERR_APPID;
            }
            Cnv.str2hexByte(val, sp.Aid, 0, FormatGlobals.AID_SIZE);
            return ERR_OK;
        }

        /// <summary>
        /// Required global key with at least 32 characters; the length/2-byte buffer is passed to
        /// AesCrypto.decrypt, and the result becomes AESKey, which toByteArrayForReader writes as
        /// SIZE_AESKEY bytes.
        /// </summary>
        private static int str2AppKey(String val, ConfigData sp)
        {
            if (val == null)
            {
                return ERR_APPKEY;
            }
            if (val.Length < 32)
            {
                return ERR_APPKEY;
            }
            byte[] key = new byte[val.Length / 2];
            Cnv.str2hexByte(val, key, 0, key.Length);
            sp.AESKey = AesCrypto.decrypt(key);
                return ERR_OK;
        }
    }
}
