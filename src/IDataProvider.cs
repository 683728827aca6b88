using System.Collections.Generic;
using System.Threading.Tasks;

namespace DM
{
    public interface IDataProvider
    {
        ProviderType TypeOfDataAccess { get; }

        DataProviderFrameInfo GetFrameData(IRawFrameID _id);

        Task<DataProviderFrameInfo> GetFrameDataAsync(IRawFrameID _id, bool _try_again);

        IEnumerable<Frame_ID_Data_Pair> GetAllFramesRawData();

        IEnumerable<IRawFrameID> Frames();

        object GetFrameDataInfo(IRawFrameID _id);
    }
}
