/*
 * Pairs an interval with a step count, both set by the constructor.
 */
using UnityEngine;

public class RouletteTempo {

    public int m_iInterval, m_iStepNum;  //間隔 ,  步數

    public RouletteTempo(int iInterval, int iStepNum) {
        m_iInterval = iInterval;
        m_iStepNum = iStepNum;
    }

}
