@echo off
start "" "%~dp0ValtaLor.exe" %*
