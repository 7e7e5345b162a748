/*
 * Reads every state's ID and name from STATE, ordered by ID, into a list of State objects for use
 * as a lookup.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Jalsano.Framework;
using Jalsano.TDS.BusinessObjects;
using Jalsano.TDS.DataLayer.DataObjects;

namespace Jalsano.TDS.BusinessLayer.Facade
{
    public class StateFacade
    {
        public List<State> GetStates()
        {
            // An empty STATE table gives an empty list; a null STATEID makes Field<int> throw.
            return DB.ExecuteDataTable("SELECT STATEID, STATENAME FROM STATE ORDER BY STATEID").AsEnumerable()
                .Select(row => new State { StateID = row.Field<int>("STATEID"), StateName = row.Field<string>("STATENAME") })
                .ToList();
        }
    }
}
