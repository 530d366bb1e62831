/*
 * Choices of linear equation solver and of search direction; the solver values start at 1.
 */
using Privalix.TcDriveCommon.Collections;

namespace Privalix.TcDriveCommon.LinAlg
{
    public enum LinearEquationSolver
    {
        LU_DECOMPOSITION = 1,
        CHOLESKY_DECOMPOSITION = 2
    }

    public enum SearchDirection
    {
        FORWARD,
        BACKWARD
    }
}
