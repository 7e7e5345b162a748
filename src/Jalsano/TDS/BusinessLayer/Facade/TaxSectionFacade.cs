/*
 * Lists every tax section from TAXSECTION, ordered by section ID, as TaxSections objects carrying
 * the form each section belongs to.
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
    public class TaxSectionFacade
    {
        public List<TaxSections> GetTaxSections()
        {
            // The stored FORMTYPE integer is cast straight to FormType, so a number with no
            // matching enum member still passes through instead of failing.
            return DB.ExecuteDataTable("SELECT SECTIONID, SECTIONNAME, FORMTYPE FROM TAXSECTION ORDER BY SECTIONID").AsEnumerable()
                .Select(row => new TaxSections { SectionId = row.Field<int>("SECTIONID"), SectionName = row.Field<string>("SECTIONNAME"), FormType = (FormType)row.Field<int>("FORMTYPE") })
                .ToList();
        }
    }
}
