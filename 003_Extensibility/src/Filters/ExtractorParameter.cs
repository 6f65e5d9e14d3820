/*
 * Declares ExtractMode with three choices and ExtractItemState, whose values 1 and 2 are distinct
 * bits combinable with bitwise OR.
 */
using System;
using RepGestionSQL;
using RepCommon;
using System.Xml.Serialization;
using logger;
using Filters.Extractor;
using TemplateObjet;

namespace Filters
{
    public enum ExtractMode
    {
        Full, None, OnlyOne
    }

    [Flags]
    public enum ExtractItemState
    {
        Selected = 1,
        NotExists = 2,
    }
}
