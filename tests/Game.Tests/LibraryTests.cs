/*
 * Drives UI and data helpers frame by frame through EngineHost: a click lockout on a UIButton, a
 * scale tween fired when a label's number gains a digit, pooled coins flown by tweens, and base64
 * JSON socket messages. Frame counts are converted at 60 frames a second, as the lockout test's
 * arithmetic shows.
 */
using System;
using Ark;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // First-commit classes running on the outside-library stand-ins: NGUI buttons and tweens, DOTween, JSON.
    public class LibraryTests : IDisposable
    {
        public LibraryTests() { EngineHost.Reset(); }
        public void Dispose() { EngineHost.Reset(); }

        [Fact]
        public void ButtonLocksItselfAfterAClickUntilTheReactiveTimeIsUp()
        {
            var go = new GameObject("buy", typeof(BoxCollider));
            var lockout = go.AddComponent<AntiDoubleClick>();
            // Adding AntiDoubleClick leaves a UIButton on the object, which the test reads back
            // here.
            var button = go.GetComponent<UIButton>();
            int clicks = 0;
            EventDelegate.Add(button.onClick, () => clicks++);
            // One frame runs before any click so the components have started.
            EngineHost.RunFrame();

            UICamera.Notify(go, "OnClick", null);
            EngineHost.RunFrames(5);
            UICamera.Notify(go, "OnClick", null);
            // The second click, five frames after the first, is swallowed: the count stays 1 and
            // the button is disabled.
            Assert.Equal(1, clicks);
            Assert.False(button.isEnabled);

            // Waits m_fReactiveTime seconds at 60 frames a second plus five frames; a 0.5 s time
            // would give 30 + 5 = 35 frames.
            EngineHost.RunFrames((int)(lockout.m_fReactiveTime * 60) + 5);
            Assert.True(button.isEnabled);
            UICamera.Notify(go, "OnClick", null);
            Assert.Equal(2, clicks);
        }

        [Fact]
        public void LabelGrowingADigitPlaysItsScaleTween()
        {
            var go = new GameObject("coins");
            var label = go.AddComponent<UILabel>();
            label.text = "999";
            var tween = go.AddComponent<TweenScale>();
            tween.from = Vector3.one; tween.to = new Vector3(2, 2, 2); tween.duration = 0.5f; tween.enabled = false;
            var carry = go.AddComponent<NumberCarryTweenScale>();
            carry.m_NumberUI = label; carry.m_tween = tween;
            EngineHost.RunFrames(60);
            // Sixty frames with unchanged text leave the scale at one, so the tween plays only on
            // a change.
            Assert.Equal(Vector3.one, go.transform.localScale);

            // "999" to "1,000" gains a digit; 10 frames in (about 0.17 s of the 0.5 s tween) the
            // scale sits between 1 and 2, and 40 more frames end it at 2.
            label.text = "1,000";
            EngineHost.RunFrames(10);
            Assert.True(go.transform.localScale.x > 1f && go.transform.localScale.x < 2f);
            EngineHost.RunFrames(40);
            Assert.Equal(2f, go.transform.localScale.x, 3);
        }

        [Fact]
        public void CoinsFlyAlongTheirTweensAndReturnToThePool()
        {
            new GameObject("piggy").AddComponent<PiggyBankCtrl>();
            var fly = new GameObject("fly").AddComponent<PiggyBankCoinFly>();
            fly.m_CoinObj = new GameObject("coin");
            // Three coins fly from (0,0) to (10,10); after 30 frames all three are children of
            // fly, active and still short of the target.
            fly.PlayCoinEffect(3, Vector2.zero, new Vector2(10, 10));
            EngineHost.RunFrames(30);
            Assert.Equal(3, fly.transform.childCount);
            var first = fly.transform.GetChild(0);
            Assert.True(first.gameObject.activeSelf);
            Assert.NotEqual(new Vector3(10, 10, 0), first.position);

            // After 90 more frames each coin rests on (10,10) and is deactivated, not destroyed.
            EngineHost.RunFrames(90);
            for (int i = 0; i < 3; i++)
            {
                Assert.False(fly.transform.GetChild(i).gameObject.activeSelf);
                Assert.Equal(new Vector3(10, 10, 0), fly.transform.GetChild(i).position);
            }
            fly.PlayCoinEffect(2, Vector2.zero, new Vector2(10, 10));
            EngineHost.RunFrames(10);
            // The second, smaller burst reuses pooled coins, so the child count stays at three.
            Assert.Equal(3, fly.transform.childCount);
        }

        [Fact]
        public void SocketMessagesDecodeIntoFieldsAndEncodeBackInKeyOrder()
        {
            JSON reply = ArkSocketClient.decode("eyJyZXQiOiJhdXRoIiwic24iOjEwNDg1ODExMjMsImRhdGEiOnsic3RhdHVzIjowfX0=");
            Assert.Equal("auth", reply.ToString("ret"));
            // Fields of the decoded reply are read back with typed getters, including the nested
            // data object.
            Assert.Equal(1048581123L, reply.ToInt64("sn"));
            Assert.Equal(0, reply.ToJSON("data").ToInt("status"));

            var data = new JSON();
            data["ark_id"] = "5";
            data["ark_token"] = "t";
            var request = new JSON();
            request["cmd"] = "auth";
            request["data"] = data;
            request["sn"] = 1048581123L;
            // The expected text fixes the keys as cmd, data, sn with ark_id, ark_token nested, so
            // any change to key ordering in encode breaks this assertion.
            Assert.Equal("eyJjbWQiOiJhdXRoIiwiZGF0YSI6eyJhcmtfaWQiOiI1IiwiYXJrX3Rva2VuIjoidCJ9LCJzbiI6MTA0ODU4MTEyM30=", ArkSocketClient.encode(request));
        }
    }
}
