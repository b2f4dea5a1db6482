// Stand-in for the off-line-programming framework's RRS frame handler and tool-or-frame wrapper
// (TxEuOlpUtil). Not the framework's code: written from their callers in src/; it keeps what it is
// sent in place of the RCS.
using System.Collections.Generic;
using Tecnomatix.Engineering;

namespace TxEuOlpUtil
{
    //=========================
    //! A robot tool given by its frame
    public class COlpUtilWorkToolOrFrame
    {
        public COlpUtilWorkToolOrFrame(TxFrame frame)
        {
            Frame = frame;
        }

        public TxFrame Frame { get; private set; }

        public bool IsFrame
        {
            get { return Frame != null; }
        }

        public string Name
        {
            get { return Frame.Name; }
        }

        public TxTransformation AbsoluteLocation
        {
            get { return Frame.AbsoluteLocation; }
        }
    }

    //=========================
    //! Keeps the tool and object frames sent to the RCS by id, and the selected ids
    public class COlpUtilRrsHandler
    {
        public Dictionary<string, TxFrame> ObjectFrames { get; } = new Dictionary<string, TxFrame>();
        public Dictionary<string, COlpUtilWorkToolOrFrame> Tools { get; } = new Dictionary<string, COlpUtilWorkToolOrFrame>();
        public string SelectedToolId { get; private set; }
        public string SelectedObjectId { get; private set; }

        public void SetObjectFrame(TxFrame uframe, TxTransformation worldLocation, string sObjectId)
        {
            ObjectFrames[sObjectId] = uframe;
        }

        public void SetTCPF(COlpUtilWorkToolOrFrame utool, string sToolId)
        {
            Tools[sToolId] = utool;
        }

        //=========================
        //! NOT_CHANGED leaves a slot as it was
        public void SelectWorkFrames(string sToolId, string sObjectId)
        {
            if (sToolId != C_NOT_CHANGED)
            {
                SelectedToolId = sToolId;
            }
            if (sObjectId != C_NOT_CHANGED)
            {
                SelectedObjectId = sObjectId;
            }
        }

        private const string C_NOT_CHANGED = "NOT_CHANGED";
    }
}
