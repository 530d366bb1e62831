/*
 * Keeps one configured safety function in step with its editable counterpart from the
 * supported-function catalog in SafetySettings. InitReset picks the catalog entry with the same
 * type, Id and FunctionId, and UpdateCurrentParameterBlock copies the configured values into it.
 * UpdateSafetyFunction works the other way: it copies the block's values back into the function,
 * pushes each parameter in safety units into the safety project, and then regenerates the project
 * XML. Both copy directions branch on the concrete function type and handle only the six types
 * listed.
 */
using System.Linq;
using Privalix.TcDriveCommon.Systems;

namespace CalreTra.TcDriveManagerLib
{
    public class SafetyWrapper
    {

        /// <summary>
        /// Replacing the function also swaps it into SafetySettings.SafetyFunctions at the index
        /// given by the old function's Id, when the collection is long enough. It then re-runs
        /// InitReset so the block matches the new function.
        /// </summary>
        public SafetyFunction Function
        {
            get { return function; }
            set {
                // Assigning the current value again returns early, leaving the settings and the
                // block untouched.
                if (function == value)
                    return;
                // if there is a SafetySettings object
                if (function != null && safetySettings != null && safetySettings.SafetyFunctions != null
                    && safetySettings.SafetyFunctions.Count > function.Id)
                    // replace the entry of the collection by the new safetyfunction (avoid that a copy of the safety function is created and the replacement could not replace the original one)
                    safetySettings.SafetyFunctions[function.Id] = value;
                // Must come after the collection write, which indexes by the outgoing function's
                // Id.
                function = value;
                InitReset();
            }
        }

        /// <summary>
        /// The catalog entry that edits work on; null when no supported function matches the
        /// current one.
        /// </summary>
        public ParameterBlock CurrentParameterBlock
        {
            get { return currentParameterBlock; }
        }

        /// <summary>
        /// InitReset runs at once, so the block is picked and filled by the end of construction;
        /// with a null function nothing is picked.
        /// </summary>
        public SafetyWrapper(SafetyFunction function, SafetySettings safetySettings)
        {
            this.function = function;
            this.safetySettings = safetySettings;
            InitReset();
        }


        /// <summary>
        /// With null settings or no supported list, the previously picked block is kept and only
        /// the value copy runs; a null function changes nothing.
        /// </summary>
        public void InitReset()
        {
            if (function != null)
            {
                if (safetySettings != null && safetySettings.SupportedSafetyFunctions != null)
                {
                    // Matches on the same type, Id and FunctionId; parameter values may differ.
                    var safetyfunctionfromftcatalog = safetySettings.SupportedSafetyFunctions.
                        FirstOrDefault(p => p != null && p.GetType() == function.GetType()
                            && (p as SafetyFunction).Id == function.Id
                            && (p as SafetyFunction).FunctionId == function.FunctionId);
                    // When nothing matches, there is no current parameter block.
                    currentParameterBlock = safetyfunctionfromftcatalog;
                }
                // Runs after the pick so the catalog entry shows the configured values instead of
                // whatever it held before.
                UpdateCurrentParameterBlock();
            }
        }


        private SafetySettings safetySettings;
        private SafetyFunction function;

        private ParameterBlock currentParameterBlock; // stellvertretend für alle möglichen derzeitigen Einstellungsmöglichkeiten einer Safety Funktion (im Dialog über ComboBoxen einzustellen)


        /// <summary>
        /// Copies only when the block and the function agree on type, Id, FunctionId and
        /// ApplicationId. ApplicationId is not part of the match in InitReset, so a block can be
        /// picked yet keep its own values.
        /// </summary>
        private void UpdateCurrentParameterBlock()
        {
            // if we don't have a current automatically generated safety function we are done here
            if (currentParameterBlock == null || function == null)
                return;

            // check if we have the same type (SafetyFunctionSLS, SafetyFunctionSSM, ...)
            if (currentParameterBlock.GetType() != function.GetType())
                return;

            // Check if we have the same ids (attribute "Id" from Function element in Function.xml)
            if ((currentParameterBlock as SafetyFunction).Id != function.Id)
                return;

            // Check if we have the same function id
            if ((currentParameterBlock as SafetyFunction).FunctionId != function.FunctionId)
                return;

            // Check if we have the same application id 
            if ((currentParameterBlock as SafetyFunction).ApplicationId != function.ApplicationId)
                return;

            // if we are the save safety function simply copy over the parameters
            if (currentParameterBlock is SafetyFunction)
            {
                (currentParameterBlock as SafetyFunction).Id = function.Id;
                (currentParameterBlock as SafetyFunction).FunctionId = function.FunctionId;
                (currentParameterBlock as SafetyFunction).ApplicationId = function.ApplicationId;
            }

            // Each branch copies that type's values and returns, so at most one branch runs; the
            // SS1wSTO setter rounds to thousandths, e.g. 0.1234 becomes 0.123.
            if (currentParameterBlock is SafetyFunctionErrorhandlingSS1wSTO)
            {
                var Target = currentParameterBlock as SafetyFunctionErrorhandlingSS1wSTO;
                var Source = function as SafetyFunctionErrorhandlingSS1wSTO;
              
                Target.SS1DelayTime = Source.SS1DelayTime;   
                return;
            }
            if (currentParameterBlock is SafetyFunctionSS2wSOS)
            {
                var SS2 = currentParameterBlock as SafetyFunctionSS2wSOS;
                var ss2 = function as SafetyFunctionSS2wSOS;
                SS2.SS2DelayTime = ss2.SS2DelayTime;
                SS2.SOSPositivePositionZeroWindow = ss2.SOSPositivePositionZeroWindow;
                SS2.SOSNegativePositionZeroWindow = ss2.SOSNegativePositionZeroWindow;
                return;
            }
            if (currentParameterBlock is SafetyFunctionSLS)
            {
                var sls = currentParameterBlock as SafetyFunctionSLS;
                var SLS = function as SafetyFunctionSLS;
                sls.SLSMaximumValue = SLS.SLSMaximumValue;
                sls.SLSMinimumValue = SLS.SLSMinimumValue;
                return;
            }
            if (currentParameterBlock is SafetyFunctionSSM)
            {
                var ssm = currentParameterBlock as SafetyFunctionSSM;
                var SSM = function as SafetyFunctionSSM;
                ssm.SSMMaximumValue = SSM.SSMMaximumValue;
                ssm.SSMMinimumValue = SSM.SSMMinimumValue;
                return;
            }
            if (currentParameterBlock is SafetyFunctionSSR)
            {
                var ssr = currentParameterBlock as SafetyFunctionSSR;
                var SSR = function as SafetyFunctionSSR;
                ssr.SSRMaximumValue = SSR.SSRMaximumValue;
                ssr.SSRMinimumValue = SSR.SSRMinimumValue;
                return;
            }
            if (currentParameterBlock is SafetyFunctionSLP)
            {
                var slp = currentParameterBlock as SafetyFunctionSLP;
                var SLP = function as SafetyFunctionSLP;
                slp.SLPSingleturnPosUL = SLP.SLPSingleturnPosUL;
                slp.SLPSingleturnPosLL = SLP.SLPSingleturnPosLL;
                slp.SLPMultiturnPosUL = SLP.SLPMultiturnPosUL;
                slp.SLPMultiturnPosLL = SLP.SLPMultiturnPosLL;
                return;
            }
        }
        //Write edited Values to the Parameter// This function is called each time a value is changed in the DriveManager.
        //Of course the current version in the SafetySettings is not changed, parameters have to be written firstly with WriteParameters in SafetySettings Class.
        public void UpdateSafetyFunction(string paraDefName)
        {
            // With no picked block nothing happens. Otherwise the ids are copied for every safety
            // function, and then the type branch copies the values and writes exactly those
            // values' IDs to the safety project.
            if (currentParameterBlock is SafetyFunction)
            {
                function.Id = (currentParameterBlock as SafetyFunction).Id;
                function.FunctionId = (currentParameterBlock as SafetyFunction).FunctionId;
                function.ApplicationId = (currentParameterBlock as SafetyFunction).ApplicationId;
            }

            // The function is cast to the block's type; InitReset only picks a block of the
            // function's exact type, which keeps these casts valid.
            if (currentParameterBlock is SafetyFunctionErrorhandlingSS1wSTO)
            {
                SafetyFunctionErrorhandlingSS1wSTO SS1 = currentParameterBlock as SafetyFunctionErrorhandlingSS1wSTO;
                (function as SafetyFunctionErrorhandlingSS1wSTO).SS1DelayTime = SS1.SS1DelayTime;
                // SS1DelayTimeID must hold the project ID, because GetValueInSafetyUnit throws for
                // an empty or different ID; for a delay of 0.5 it writes 500.
                UpdateSafetyProject(SS1,SS1.SS1DelayTimeID);
                return;
            }
            if (currentParameterBlock is SafetyFunctionSS2wSOS)
            {
                var SS2 = currentParameterBlock as SafetyFunctionSS2wSOS;
                (function as SafetyFunctionSS2wSOS).SS2DelayTime = SS2.SS2DelayTime;
                (function as SafetyFunctionSS2wSOS).SOSPositivePositionZeroWindow = SS2.SOSPositivePositionZeroWindow;
                (function as SafetyFunctionSS2wSOS).SOSNegativePositionZeroWindow = SS2.SOSNegativePositionZeroWindow;
                UpdateSafetyProject(SS2, SS2.SS2DelayTimeID, SS2.SOSPositivePositionZeroWindowID, SS2.SOSNegativePositionZeroWindowID);
                return;
            }
            if (currentParameterBlock is SafetyFunctionSLS)
            {
                var SLS = currentParameterBlock as SafetyFunctionSLS;
                (function as SafetyFunctionSLS).SLSMaximumValue = SLS.SLSMaximumValue;
                (function as SafetyFunctionSLS).SLSMinimumValue = SLS.SLSMinimumValue;
                UpdateSafetyProject(SLS, SLS.SLSMaximumValueID, SLS.SLSMinimumValueID);
                return;
            }
            if (currentParameterBlock is SafetyFunctionSSM)
            {
                var SSM = currentParameterBlock as SafetyFunctionSSM;
                (function as SafetyFunctionSSM).SSMMaximumValue = SSM.SSMMaximumValue;
                (function as SafetyFunctionSSM).SSMMinimumValue = SSM.SSMMinimumValue;
                UpdateSafetyProject(SSM, SSM.SSMMaximumValueID, SSM.SSMMinimumValueID);
                return;
            }
            if (currentParameterBlock is SafetyFunctionSSR)
            {
                var SSR = currentParameterBlock as SafetyFunctionSSR;
                (function as SafetyFunctionSSR).SSRMaximumValue = SSR.SSRMaximumValue;
                (function as SafetyFunctionSSR).SSRMinimumValue = SSR.SSRMinimumValue;
                UpdateSafetyProject(SSR, SSR.SSRMaximumValueID, SSR.SSRMinimumValueID);
                return;
            }
            if (currentParameterBlock is SafetyFunctionSLP)
            {
                var SLP = currentParameterBlock as SafetyFunctionSLP;
                (function as SafetyFunctionSLP).SLPSingleturnPosUL = SLP.SLPSingleturnPosUL;
                (function as SafetyFunctionSLP).SLPSingleturnPosLL = SLP.SLPSingleturnPosLL;
                (function as SafetyFunctionSLP).SLPMultiturnPosUL = SLP.SLPMultiturnPosUL;
                (function as SafetyFunctionSLP).SLPMultiturnPosLL = SLP.SLPMultiturnPosLL;

                UpdateSafetyProject(SLP, SLP.SLPSingleturnPosULID, SLP.SLPSingleturnPosLLID, SLP.SLPMultiturnPosULID, SLP.SLPMultiturnPosLLID);
                return;
            }
        }

        /// <summary>
        /// Writes every listed parameter before producing the project XML once, so the XML reflects
        /// all values of one edit. With null settings, a null function or no IDs, nothing is
        /// written and no XML is produced.
        /// </summary>
        private void UpdateSafetyProject(SafetyFunction func, params string[] paraIds)        
        {
            if (safetySettings != null && func != null && paraIds != null && paraIds.Length > 0)
            {
                
                foreach (var id in paraIds)
                {
                    // The function converts each value into the safety project's integer unit
                    // itself. An ID it does not know throws, which keeps earlier writes but skips
                    // the XML step.
                    safetySettings.WriteParameterToSafetyProject(id, func.GetValueInSafetyUnit(id));
                }

                safetySettings.ProduceSafetyProjectXML();
             
            }
        }

    }
}
