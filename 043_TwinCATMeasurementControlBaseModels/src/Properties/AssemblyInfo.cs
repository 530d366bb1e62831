[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("TwinCAT.Measurement.Scope.Control")]
