/*
 * Extends Base with per-record state: a Consistido flag that callers may read and set, and a
 * Registro string that can only be assigned.
 */
using System;

namespace Eldanex.BLL
{
    /// <summary>
    /// Base dos validadores de registro (IValidaRegistro)
    /// </summary>
    public class BaseRegistro : Base
    {
        private bool consistido;
        private string registro;

        public bool Consistido
        {
            get { return consistido; }
            set { consistido = value; }
        }

        public string Registro
        {
            set { registro = value; }
        }
    }
}
