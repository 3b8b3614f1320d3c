/*
 * Contract for a validator of one record line: it takes a pipe-delimited line and its number, and
 * exposes a consistency flag and an error list.
 */
using System;
using System.Collections.Generic;
using Eldanex.Entity;
using Eldanex.BLL;


namespace Eldanex.BLL
{
    public interface IValidaRegistro
    {
        Boolean Consistido { get; set; }
        String Registro { set; }
        List<CriticaTO> ListaErro { get; set; }
        void ValidaRegistro(String _line, Int32 _nline);
    }
}
