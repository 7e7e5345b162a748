using System;
using System.Collections.Generic;
using System.Data;
using Jalsano.Framework;
using Jalsano.TDS.BusinessObjects;
using Jalsano.TDS.DataLayer.DataObjects;

namespace Jalsano.TDS.BusinessLayer.Facade
{
    public class TaxSectionFacade
    {
        public List<TaxSections> GetTaxSections()
        {
            throw new NotImplementedException("J5");
        }
    }
}
