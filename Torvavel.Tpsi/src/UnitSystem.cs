/*
 * Names the two measurement systems, metric and imperial.
 */
namespace Torvavel.Tpsi {
  using System;
  using Microsoft.FSharp.Core;
  [Serializable]
  [CompilationMapping(SourceConstructFlags.ObjectType)]
  public enum UnitSystem
  {
    Metric = 0,
    Imperial = 1,
  }
}
