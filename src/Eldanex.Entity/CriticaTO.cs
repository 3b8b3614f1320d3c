/*
 * Holds one validation error: the line number, the formatted message, the record type code, and
 * the field name, which may be null when the error concerns the whole record.
 */
using System;

namespace Eldanex.Entity
{
    public class CriticaTO
    {
        private int linha;
        private string erro;
        private string tpRegistro;
        private string campo;

        public int Linha
        {
            get { return linha; }
            set { linha = value; }
        }

        public string Erro
        {
            get { return erro; }
            set { erro = value; }
        }

        public string TpRegistro
        {
            get { return tpRegistro; }
            set { tpRegistro = value; }
        }

        public string Campo
        {
            get { return campo; }
            set { campo = value; }
        }
    }
}
