/*
 * Groups a project's enabled acquisitions into target statistics. ADS acquisitions that share a
 * net id string and target port join one entry, and OPC acquisitions that share a server URL join
 * another. New groups come from TargetInfo.CreateInstance, and existing groups grow through Add.
 * Init runs only after every acquisition has been placed, since it fixes each group's counts,
 * data-type table and sample time from its list.
 */
using System.Linq;
using System.Collections.Generic;
using TwinCAT.Scope2.Communications.ScopeStatistics;
using TwinCAT.Measurement.Scope.API.Model;

namespace TwinCAT.Measurement.Scope.API.Statistics
{
    class TargetsModel : IScopeStatisticsTargets
    {
        #region Constructors (1) 

        public TargetsModel(ScopeProjectBase Project)
        {
            TargetInformation = new List<ITargetInfos>();
            List<TargetInfo> list = new List<TargetInfo>();
            foreach (AdsAcquisition acquisition in Project.GetEnabledAcquisitions<AdsAcquisition>())
            {
                // Matches on the net id text and the port. A combination not seen before starts a
                // new entry.
                TargetInfo inf = list.FirstOrDefault(x => x.AMSNetId == acquisition.AmsNetId.ToString() && x.TargetPort == acquisition.TargetPort);

                if (inf != null)
                    inf.Add(acquisition);
                else
                    list.Add(TargetInfo.CreateInstance(acquisition));
            }  

            foreach (OpcAcquisition acquisition in Project.GetEnabledAcquisitions<OpcAcquisition>())
            {
                var inf = list.OfType<OPCTargetInfo>().FirstOrDefault(x => x.ServerUrl == acquisition.ServerURL);

                if (inf != null)
                    inf.Add(acquisition);
                else
                    list.Add(TargetInfo.CreateInstance(acquisition));
            }
            
            // Init must follow all Add calls, or its snapshot would miss acquisitions added later.
            foreach (var item in list)
                item.Init();

            TargetInformation.AddRange(list);
        }

        #endregion Constructors 

        #region Properties (1) 

        public List<ITargetInfos> TargetInformation { get; private set; }

        #endregion Properties 
    }
}
