// Stand-in for the ERP's SDK (InsERT.Mox.*): the business-object and manager interfaces that the
// program calls, over the in-memory database of Baza.cs.
using System;
using System.Collections.Generic;
using System.Linq;

namespace InsERT.Mox.ObiektyBiznesowe
{
    public interface IObiektBiznesowy : IDisposable
    {
        /// <summary>Stores the object; false when it is not valid, with the reasons in Bledy.</summary>
        bool Zapisz();
        void Usun();
        void WycofajZmiany();
        /// <summary>The reasons why the last Zapisz failed.</summary>
        IEnumerable<string> Bledy { get; }
    }

    public interface IObiektBiznesowy<T> : IObiektBiznesowy
    {
        T Dane { get; }
    }

    public interface IDaneMenedzera<T>
    {
        IQueryable<T> Wszystkie();
    }

    public interface IMenedzer<TObiekt, TDane>
    {
        TObiekt Utworz();
        TObiekt Znajdz(TDane dane);
    }
}

namespace InsERT.Mox.Product
{
    public enum ProductId
    {
        Subiekt
    }
}
