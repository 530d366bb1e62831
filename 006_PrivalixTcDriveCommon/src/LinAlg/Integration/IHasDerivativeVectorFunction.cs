/*
 * A model for integration: it computes xdot from time t and state x, and holds an initial state.
 */
using System;

namespace Privalix.TcDriveCommon.LinAlg.Integration
{
    public interface IHasDerivativeVectorFunction
    {
        void Derivative(Double t, Vector x, ref Vector xdot);
        Vector InitialState { get; set; }
    }

}
