/*
 * The contract Client implements: batches within a time range, process data for chosen properties,
 * and the unit hierarchy. Implementers are disposable.
 */
using System;
using System.Collections.Generic;

namespace MFCS4SimApi.Adapter.API
{
  public interface IApi : IDisposable
  {
    IList<Batch> Batches(DateTime beginTime, DateTime endTime);
    IList<ProcessData> ProcessData(DateTime beginTime, TimeSpan interval, int numObservations, IList<ControlModuleProperty> controlModuleProperties);
    IList<Unit> Units();
  }
}
