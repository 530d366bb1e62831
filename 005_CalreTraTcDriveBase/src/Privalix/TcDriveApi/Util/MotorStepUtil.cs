using CalreTra.TcDriveBase;
using static CalreTra.TcDriveBase.Models.FeedbackDict;

#if TC_BUILD_DLL
using Privalix.TcDriveApi;
namespace Privalix.TcDriveApi.Util
#else
namespace CalreTra.TcDriveBase.Util
#endif
{
    public class MotorStepUtil : FileStorage
    {
        public MotorStepUtil() : base(StepFileDef) { }

        public MotorStepUtil(DataTableType[] table) : base(table, StepFileDef) { }

        int GetIndex(bool withBrake = false, FeedbackEnum fdbk = FeedbackEnum.Resolver)
        {
            MotorAddDataConfigEnum retVal = fdbk == FeedbackEnum.Resolver ? MotorAddDataConfigEnum.Resolver : MotorAddDataConfigEnum.NotResolver;
            retVal |= withBrake ? MotorAddDataConfigEnum.Brake : MotorAddDataConfigEnum.NotBrake;
            if (GetNrOfConnectors(fdbk) == 2)
            {
                retVal |= MotorAddDataConfigEnum.CCN;
            }
            return (int)retVal;
        }

        FileDefinition GetTuple(bool withBrake = false, FeedbackEnum fdbk = FeedbackEnum.Resolver)
        {
            int index = GetIndex(withBrake, fdbk);
            return GetFileDefinition(index);
        }

        public string GetLink(bool withBrake = false, FeedbackEnum fdbk = FeedbackEnum.Resolver)
        {
            var tuple = GetTuple(withBrake, fdbk);
            if (tuple != null)
                return tuple.URL;
            return null;
        }

        public string GetFileID(bool withBrake = false, FeedbackEnum fdbk = FeedbackEnum.Resolver)
        {
            var tuple = GetTuple(withBrake, fdbk);
            if (tuple != null)
                return tuple.FileID;
            return null;
        }

        public string StoreFile(string filename, DSType dsType, bool withBrake = false, FeedbackEnum fdbk = FeedbackEnum.Resolver)
        {
            return StoreFile(GetIndex(withBrake, fdbk), filename, dsType);
        }
    }
}
