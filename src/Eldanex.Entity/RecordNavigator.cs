using System;

namespace Eldanex.Entity
{
    /// <summary>
    /// Navegação pela árvore de registros lidos do arquivo
    /// </summary>
    public class RecordNavigator
    {
        private RecordData record;

        public RecordNavigator(RecordData _record)
        {
            record = _record;
        }

        public RecordData Record
        {
            get { return record; }
        }

        /// <summary>
        /// Volta para o pai do registro atual; no topo permanece onde está
        /// </summary>
        public void MovePrevious()
        {
            if (record.Pai != null)
                record = record.Pai;
        }

        /// <summary>
        /// Avança para o último filho do registro atual, quando houver
        /// </summary>
        public void MoveToLastChild()
        {
            record = GetLastChild(record);
        }

        /// <summary>
        /// Último filho do registro, ou o próprio registro quando não tiver filhos
        /// </summary>
        public RecordData GetLastChild(RecordData _record)
        {
            if (_record.Filhos.Count > 0)
                return _record.Filhos[_record.Filhos.Count - 1];
            return _record;
        }
    }
}
