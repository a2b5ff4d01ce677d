/*
 * Holds the outcome of a check: a success flag, an input position, a proposed string and an error
 * text, read back through the internal getters. A failed result comes either from a conversion
 * exception or from a bare message. The shared SUCCESS instance stands for a pass, with position 0
 * and empty strings.
 */
using System;

namespace SAP.I18N.Rscp4n
{
    public class CheckInfo
    {
        internal CheckInfo(bool success, ConvertCCCException oException, String
            proposal)
        {
            m_success = success;
            m_wrongPos = 0;
            // Only data exceptions carry a position, taken from their m_nInDone count; any other
            // exception leaves m_wrongPos at 0.
            ConvertCCCDataException oDataException = oException as
                ConvertCCCDataException;
            if (oDataException != null)
            {
                m_wrongPos = oDataException.m_nInDone;
            }
            m_proposal = proposal;
            m_errText = oException.GetText();
        }

        internal CheckInfo(String exception)
        {
            m_success = false;
            m_wrongPos = 0;
            m_proposal = "";
            m_errText = exception;
        }

        internal CheckInfo()
        {
            m_success = true;
            m_wrongPos = 0;
            m_proposal = "";
            m_errText = "";
        }

        internal bool getSuccess()
        {
            return m_success;
        }

        internal int getWrongPos()
        {
            return m_wrongPos;
        }

        internal String getProposal()
        {
            return m_proposal;
        }

        internal String getErrText()
        {
            return m_errText;
        }

        protected bool m_success;
        protected int m_wrongPos;
        protected String m_proposal;
        protected String m_errText;
        internal static CheckInfo SUCCESS = new CheckInfo();
    }
}
