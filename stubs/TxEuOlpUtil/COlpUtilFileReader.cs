// Stand-in for the off-line-programming framework's text file reader (TxEuOlpUtil).
// Not the framework's code: a small working replacement written from its callers in src/.
using System.Collections.Specialized;
using System.IO;

namespace TxEuOlpUtil
{
    //=========================
    //! Reads the non-blank lines of a text file, trimmed
    public class COlpUtilFileReader
    {
        //=========================
        //! @param owner The services or application layer that reads the file
        public COlpUtilFileReader(object owner)
        {
        }

        //=========================
        //! @return false when the file is not there
        public bool OpenFile(string sFilePath)
        {
            if (!File.Exists(sFilePath))
            {
                return false;
            }
            m_reader = new StreamReader(sFilePath);
            return true;
        }

        //=========================
        //! The next non-blank line, trimmed; "" at the end of the file
        public string NextCleanLine
        {
            get
            {
                string sLine;
                while ((sLine = m_reader.ReadLine()) != null)
                {
                    sLine = sLine.Trim();
                    if (sLine != "")
                    {
                        return sLine;
                    }
                }
                return "";
            }
        }

        //=========================
        //! The remaining non-blank lines, trimmed
        public StringCollection AllCleanLines
        {
            get
            {
                StringCollection oColLines = new StringCollection();
                string sLine;
                while ((sLine = NextCleanLine) != "")
                {
                    oColLines.Add(sLine);
                }
                return oColLines;
            }
        }

        public void Close()
        {
            m_reader.Close();
        }

        private StreamReader m_reader;
    }
}
