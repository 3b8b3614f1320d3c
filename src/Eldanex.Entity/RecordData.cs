/*
 * Node of a tree of read records that holds the record code, its RecordInfo definition, a parent
 * link and a child list. The constructor does not add the node to its parent's Filhos, so callers
 * must fill that list.
 */
using System;
using System.Collections.Generic;

namespace Eldanex.Entity
{
    /// <summary>
    /// Registro lido do arquivo, posicionado na estrutura hierárquica
    /// </summary>
    public class RecordData
    {
        private string id;
        private RecordInfo recInfo;
        private RecordData pai;
        private List<RecordData> filhos = new List<RecordData>();

        public RecordData(string _line, RecordInfo _recInfo, RecordData _pai, int _lineNumber)
        {
            // Takes the first four characters, so a shorter line makes Substring throw.
            id = _line.Substring(0, 4);
            recInfo = _recInfo;
            pai = _pai;
        }

        public string ID
        {
            get { return id; }
        }

        public RecordInfo RecInfo
        {
            get { return recInfo; }
        }

        public RecordData Pai
        {
            get { return pai; }
        }

        public List<RecordData> Filhos
        {
            get { return filhos; }
        }
    }
}
