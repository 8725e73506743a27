/*
 * Exception thrown when a connection string names an unknown transport; COMType keeps the rejected
 * name.
 */
using System;

namespace SG_COM_LIB
{
    public class COMTypeExpception : Exception
    {
        public String COMType {
            get; set;
        }

        public COMTypeExpception(string comType): base("Invalid COM type : "+comType)
        {
            COMType = comType;
        }
    }
}
