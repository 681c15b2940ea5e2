/*
 * Defines the COM-visible contract of a cache-backed business service. Through it, a client
 * registers fields to ignore, adds and clears key values, and selects a cache mode. It also
 * exposes Interface_ calls that check existence, edit, query, and read or update one or more
 * attributes, plus DaKey and AtribuiValoresBE. Every member carries a fixed DispId, so late-bound
 * COM clients resolve calls by these numbers rather than by name. Renumbering, reusing or removing
 * an id breaks those clients.
 */
using System;
using System.Runtime.InteropServices;
using StdBE100;

namespace CctBS100
{
    /// <summary>
    /// The GUID fixes the interface identity in the COM registry; changing it makes previously
    /// compiled clients fail to find the interface.
    /// </summary>
    [ComVisible(true)]
    [Guid("9B007DE3-167D-4A3D-87E9-9A77A26BAEAC")]
    public interface IclsBasCache
    {
        /// <summary>
        /// Optional parameters such as CampoBE and blnUsaCache are exported to COM with their
        /// default values, so clients may omit them.
        /// </summary>
        [DispId(0)]
        void AddIgnore(string CampoBD, string CampoBE = "");
        [DispId(1)]
        void AddDynamicIgnore(string CampoBD, string CampoBE = "");
        [DispId(2)]
        void AddKey(object Value);
        [DispId(3)]
        bool ExistemCamposAIgnorar();
        [DispId(4)]
        string[] DaStringCamposIgnorados(bool blnBD = true);
       [DispId(5)]
        void ClearKeys();
        [DispId(6)]
        CacheType Cache { get; set; }
        [DispId(7)]
        bool Interface_Existe();
        [DispId(8)]
        bool Interface_ExisteID();
        [DispId(9)]
        object Interface_Edita(bool blnUsaCache = true);
        [DispId(10)]
        object Interface_EditaID(bool blnUsaCache = true);
        [DispId(11)]
        object Interface_Consulta(bool blnUsaCache = true);
        [DispId(12)]
        object Interface_ConsultaID(bool blnUsaCache = true); 
        [DispId(13)]
        object Interface_DaValorAtributo(string Atributo);
        [DispId(14)]
        object Interface_DaValorAtributoLinha(string Atributo);
        [DispId(15)]
        object Interface_DaValorAtributoLinhaLock(string Atributo);
        [DispId(16)]
        object Interface_DaValorAtributoLock(string Atributo);
        [DispId(17)]
        object Interface_DaValorAtributoId(string Atributo);
        [DispId(18)]
        object Interface_DaValorAtributoIdLock(string Atributo);
        /// <summary>
        /// The params arrays surface to COM as a variable-length argument list, letting clients
        /// pass any number of attribute names in one call.
        /// </summary>
        [DispId(19)]
        StdBECampos Interface_DaValorAtributos(params string[] Atributos);
        [DispId(20)]
        StdBECampos Interface_DaValorAtributosLinha(params string[] Atributos);
        [DispId(21)]
        StdBECampos Interface_DaValorAtributosLinhaLock(params string[] Atributos);
        [DispId(22)]
        StdBECampos Interface_DaValorAtributosLock(params string[] Atributos);
        [DispId(23)]
        StdBECampos Interface_DaValorAtributosId(params string[] Atributos);
        [DispId(24)]
        StdBECampos Interface_DaValorAtributosIdLock(params string[] Atributos);
        [DispId(25)]
        object Interface_ActualizaValorAtributo(string Atributo, object Value);
        [DispId(26)]
        object Interface_ActualizaValorAtributoId(string Atributo, object Value);
        [DispId(27)]
        object Interface_ActualizaValorAtributoLinha(string Atributo, object Value);
        [DispId(28)]
        void Interface_ActualizaValorAtributos(StdBECampos Atributos);
        [DispId(29)]
        void Interface_ActualizaValorAtributosId(StdBECampos Atributos);
        [DispId(30)]
        void Interface_ActualizaValorAtributosLinha(StdBECampos Atributos);
        [DispId(31)]
        object DaKey(CacheFunction Funcao, string CostumKey = "");
        /// <summary>
        /// Both the BE argument and the result are typed as object, so this contract does not fix
        /// the concrete BE type.
        /// </summary>
        [DispId(32)]
        object AtribuiValoresBE(object objBE, StdBECampos objCampos); 
        }
}
