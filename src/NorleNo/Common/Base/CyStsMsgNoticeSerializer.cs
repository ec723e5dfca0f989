using System;
using System.Collections.Generic;
using System.Linq;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Unattended display that writes each notice added to its manager as one text line into an
    /// output manager, so that a tool run as a separate process (the fitter ...) can hand its
    /// notices to the IDE through its standard output. CyStsMsgNoticeDeserializer reads them back.
    /// </summary>
    public class CyStsMsgNoticeSerializer : CyStsMsgNoticeLogger
    {
        /// <summary>Start of every notice line.</summary>
        internal const string PREFIX = "%%CyNotice%%";

        public CyStsMsgNoticeSerializer(CyStsMsgMgr output)
            : base(output)
        {
        }

        /// <summary>
        /// The notice as one line: the prefix, then module, id, summary, description, level, type
        /// and the locations' URIs, each escaped and separated by '|'.
        /// </summary>
        public static string Serialize(CyStsMsg msg)
        {
            string locs = msg.Locs == null ? string.Empty
                : string.Join(";", msg.Locs.Where(l => l != null).Select(l => Uri.EscapeDataString(l.URI)).ToArray());
            string[] fields =
            {
                Uri.EscapeDataString(msg.MsgModule ?? string.Empty),
                Uri.EscapeDataString(msg.MsgId ?? string.Empty),
                Uri.EscapeDataString(msg.MsgSummary ?? string.Empty),
                Uri.EscapeDataString(msg.MsgDesc ?? string.Empty),
                ((int)msg.MsgLevel).ToString(System.Globalization.CultureInfo.InvariantCulture),
                ((int)msg.MsgType).ToString(System.Globalization.CultureInfo.InvariantCulture),
                locs,
            };
            return PREFIX + string.Join("|", fields);
        }

        /// <summary>Writes every added notice, NoLog ones too.</summary>
        public override void UpdateNotices(IEnumerable<CyStsMsg> add, IEnumerable<CyStsMsg> remove)
        {
            if (add == null)
            {
                return;
            }
            foreach (CyStsMsg msg in add)
            {
                Output.WriteLine(Serialize(msg));
            }
        }
    }

    /// <summary>
    /// Reads the notice lines CyStsMsgNoticeSerializer writes and puts the notices into a set.
    /// </summary>
    public class CyStsMsgNoticeDeserializer
    {
        private readonly CyStsMsgNoticeSet m_set;

        public CyStsMsgNoticeDeserializer(CyStsMsgNoticeSet set)
        {
            m_set = set;
        }

        /// <summary>Whether the line is a serialized notice (not output for people).</summary>
        public static bool IsNotice(string line)
        {
            return line != null && line.TrimStart().StartsWith(CyStsMsgNoticeSerializer.PREFIX, StringComparison.Ordinal);
        }

        /// <summary>
        /// False (and a null instance) when the line is not a notice. Otherwise true; instance is
        /// the notice made from it, tied to projectId and put into the set, or null when the line
        /// is damaged.
        /// </summary>
        public bool Parse(string line, Guid? projectId, out CyStsMsg instance)
        {
            instance = null;
            if (!IsNotice(line))
            {
                return false;
            }
            string[] f = line.TrimStart().Substring(CyStsMsgNoticeSerializer.PREFIX.Length).TrimEnd('\r', '\n').Split('|');
            int level, type;
            if (f.Length != 7 || !int.TryParse(f[4], out level) || !int.TryParse(f[5], out type))
            {
                return true;
            }
            List<CyDocLoc> locs = new List<CyDocLoc>();
            foreach (string uri in f[6].Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                CyDocLoc loc = CyDocLoc.FromUri(Uri.UnescapeDataString(uri));
                if (loc != null)
                {
                    locs.Add(loc);
                }
            }
            instance = m_set.MsgMgr.ShowNotice(m_set, projectId, Uri.UnescapeDataString(f[0]), Uri.UnescapeDataString(f[1]),
                Uri.UnescapeDataString(f[2]), Uri.UnescapeDataString(f[3]), locs, null, (CyStsMsgLevel)level, (CyStsMsgType)type);
            return true;
        }
    }
}
