/*
 * Definition of one record type in a hierarchy, built either from an id, optionally with a
 * required flag, or from an XML node under its parent definition. Children sit in a SortedList
 * keyed by string, so they stay ordered by key and adding a duplicate key throws.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Eldanex.Entity
{
    /// <summary>
    /// Definição de um registro na estrutura hierárquica do arquivo
    /// </summary>
    public class RecordInfo
    {
        private string id;
        private bool obrigatorio;
        private int nivel;
        private TipoDeOcorrencia ocorrencia;
        private RecordInfo recordPai;
        private RecordInfo link;
        private SortedList<string, RecordInfo> filhos = new SortedList<string, RecordInfo>();

        public RecordInfo(string _id)
        {
            id = _id;
        }

        public RecordInfo(string _id, bool _obrigatorio)
        {
            id = _id;
            obrigatorio = _obrigatorio;
        }

        public RecordInfo(XmlNode _node, RecordInfo _pai)
        {
            id = _node.Attributes["id"].Value;
            // Enum.Parse is case-sensitive here and throws on a name outside TipoDeOcorrencia; a
            // missing attribute fails before that.
            ocorrencia = (TipoDeOcorrencia)Enum.Parse(typeof(TipoDeOcorrencia), _node.Attributes["ocorrencia"].Value);
            recordPai = _pai;
            // The root is level 0 and each child one deeper, so a grandchild of the root is level
            // 2; obrigatorio stays false with this constructor.
            nivel = _pai == null ? 0 : _pai.Nivel + 1;
        }

        public string Id
        {
            get { return id; }
        }

        public bool Obrigatorio
        {
            get { return obrigatorio; }
        }

        public int Nivel
        {
            get { return nivel; }
        }

        public TipoDeOcorrencia Ocorrencia
        {
            get { return ocorrencia; }
        }

        public RecordInfo RecordPai
        {
            get { return recordPai; }
        }

        public RecordInfo Link
        {
            get { return link; }
            set { link = value; }
        }

        public SortedList<string, RecordInfo> Filhos
        {
            get { return filhos; }
        }
    }
}
