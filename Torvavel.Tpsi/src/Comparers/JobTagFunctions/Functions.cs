/*
 * Builds tag-grouping lookup values once, in the static constructor, before any field of the class
 * is first read. TagGroupsById and AllGroupedTags both come from Shared.tagGroups, while
 * TagGroupList is built separately from a literal list.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Torvavel.Tpsi.Jobs;

namespace Comparers.JobTagFunctions
{
        internal static class Functions
        {
            internal static readonly FSharpFunc<string, FSharpMap<int, FSharpMap<int, float>>> BuildDefaultValueMapsFromXml;
            internal static readonly FSharpList<FSharpSet<int>> TagGroupList;
            internal static readonly FSharpMap<int, FSharpSet<int>> TagGroupsById;
            internal static readonly FSharpSet<int> AllGroupedTags;
            internal static readonly FSharpSet<int> ControlCodes;
            internal static int DefaultTagGroupId;

            static Functions()
            {
                BuildDefaultValueMapsFromXml = new Shared.DefaultValueMapsParser();
                TagGroupList = ListModule.Map<FSharpList<int>, FSharpSet<int>>(new Shared.IntListToSet(), ListModule.OfSeq(new[] { ListModule.OfSeq(new[] { 216, 282 }) }));
                // Each group is expanded into (id, set) pairs and loaded into a map; with F#
                // Map.ofSeq a repeated id keeps the last pair seen.
                TagGroupsById = MapModule.OfSeq(SeqModule.Collect<FSharpSet<int>, IEnumerable<Tuple<int, FSharpSet<int>>>, Tuple<int, FSharpSet<int>>>(new Shared.GroupTagPairsExpander(), Shared.tagGroups));
                // Flattens every group into one set, so a tag that appears in several groups is
                // stored once.
                AllGroupedTags = new FSharpSet<int>(SeqModule.Collect<FSharpSet<int>, FSharpSet<int>, int>(new Shared.IntSetIdentity(), Shared.tagGroups));
                ControlCodes = new FSharpSet<int>(new[] { 16, 13, 10 });
            }
        }
}
