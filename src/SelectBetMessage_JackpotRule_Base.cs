/*
 * Base jackpot panel for the bet popup. Init stores the machine ID and jackpot number type.
 * UpdateUI, called each frame by the window, reads the current coin and writes it N0-formatted
 * into each label that exists and is active in the hierarchy. A coin of zero or less leaves both
 * labels unchanged, but it is still returned.
 */
using UnityEngine;

public class SelectBetMessage_JackpotRule_Base : MonoBehaviour {

    public UILabel m_JPCoinLabel;
    public UILabel m_HrcJPNumLabel;

    protected JACKPOT_NUM_TYPE m_TYPE;
    protected string m_sMachineID = string.Empty;

    public Transform GetTransform {
        get { return this.gameObject.transform; }
    }
    public virtual void Init(string _sMachineID, JACKPOT_NUM_TYPE _TYPE) {
        m_sMachineID = _sMachineID;
        m_TYPE = _TYPE;
    }

    public virtual double UpdateUI() {

        double _dJPCoin = GetJPCoin;
        if (_dJPCoin > 0) {
            string _sNum = _dJPCoin.ToString("N0");
            if (m_JPCoinLabel != null && m_JPCoinLabel.gameObject.activeInHierarchy) {
                m_JPCoinLabel.text = _sNum; 
            }
            if (m_HrcJPNumLabel != null && m_HrcJPNumLabel.gameObject.activeInHierarchy) {
                m_HrcJPNumLabel.text = _sNum; 
            }
        }
        return _dJPCoin;
    }

    protected double GetJPCoin {
        get {
            double _JPCoin = 0;
            if (DragonCtrl.State == DragonCtrl.DragonState.LOBBY) {
                // In the lobby, only JACKPOT_1 reads the JACKPOT coin; every other type, including
                // JACKPOT_3, reads INGAME. Outside the lobby the HRC_LAYER_A top-bar coin is used.
                JackpotType type = (m_TYPE == JACKPOT_NUM_TYPE.JACKPOT_1) ? JackpotType.JACKPOT : JackpotType.INGAME;
                _JPCoin = JackpotNumberCount.MonoRef.GetCoin(m_sMachineID, type);
            } else {
                _JPCoin = JackpotNumberCount.MonoRef.GetTopbarCoin(JackpotType.HRC_LAYER_A);
            }
            return _JPCoin;
        }
    }
}
