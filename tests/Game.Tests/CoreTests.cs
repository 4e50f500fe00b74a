using System.Threading;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class CoreTests : GameTest
    {
        // SHOP-4: the cash bar follows Player.cash through CashValueChangedEvent, and stops once it is disabled.
        [Fact]
        public void CashBarShowsAChangeOfCashUntilItsListenerIsRemoved()
        {
            new GameObject("Player").AddComponent<Player>();
            var barObject = new GameObject("CashBar");
            barObject.SetActive(false);
            var bar = barObject.AddComponent<UICashBar>();
            bar.lb_value = new GameObject("Value").AddComponent<UILabel>();
            barObject.SetActive(true);
            Assert.Equal("[$] 0", bar.lb_value.text);

            GameManager.Player.cash += 500;
            EngineDriver.RunFor(3f);
            Assert.Equal("[$] 500", bar.lb_value.text);
            Assert.Equal(500, PlayerLocalData.Cash);

            bar.enabled = false;
            GameManager.Player.cash -= 200;
            bar.enabled = true;
            bar.enabled = false;
            GameManager.Player.cash -= 100;
            EngineDriver.RunFor(3f);
            Assert.Equal("[$] 300", bar.lb_value.text);
        }

        // DELAY-1: a timer kept by UnbiasedTimerManager runs on while the game is closed and ends after its time.
        [Fact]
        public void TimerEndsAfterItsTimeAcrossARestart()
        {
            UnbiasedTimerManager Manager()
            {
                var go = new GameObject("UnbiasedTimerManager");
                go.SetActive(false);
                go.AddComponent<UnbiasedTimerManager>().timers.Add(new UnbiasedTimer("free_cash_timer", 1));
                go.SetActive(true);
                return UnbiasedTimerManager.Singleton;
            }
            Manager().getTimerByKey("free_cash_timer").start();
            Restart();

            var timer = Manager().getTimerByKey("free_cash_timer");
            Assert.True(timer.isActive);
            Thread.Sleep(1100);
            Assert.False(timer.isActive);
        }
    }
}
