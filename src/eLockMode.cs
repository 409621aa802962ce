using System.Management.Instrumentation;

namespace galneTra
{
   /// <summary>
   /// Stored as one byte: ONLY_API is 1 and FULL is 2.
   /// </summary>
   public enum eLockMode : byte
   {
       UNLOCK = 0,     //Nessun blocco
       ONLY_API,       //Solo API
       FULL            //API, Visualizzazione stato
   };
 
}
