// Stand-in for the permission server: it grants each user the module codes that its table holds.
// Whoever plays the server's data fills ClientModules.
using System;
using System.Collections.Generic;

namespace LansaLin.Service.ServerContext
{
    public static class CompetenceServerContext
    {
        public static Dictionary<Guid, List<int>> ClientModules = new Dictionary<Guid, List<int>>();

        public static List<int> GetClientModuleDirect(Guid userId)
        {
            return ClientModules.TryGetValue(userId, out var modules) ? modules : new List<int>();
        }
    }
}
